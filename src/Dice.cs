/*
 * Tracks one die's motion and reads its face value from its orientation. Update refreshes the
 * moving flag each frame by comparing the current pose with the previous frame's pose, which Start
 * seeds. RollDice launches the die with random force and torque. Calculate maps the settled local
 * Euler angles to a face from 1 to 6, or returns -1 and nudges the die.
 */
using UnityEngine;

public class Dice : MonoBehaviour
{
    public float labelY = 10f;
    public AudioClip diceAudio1;
    public Vector3 lastPos;
    public Vector3 lastRot;
    public float forceMin = 100;
    public float forceMax = 200;
    public bool moving;
    public float rotX;
    public float rotZ;
    public float value;
    public bool Sound;
	public float xdir;
	public float zdir;
	public float rrX;
	public float rrY;
	public float rrZ;
    private Transform tr;

    void Start()
    {
        tr = transform;
        lastPos = transform.position;
        lastRot = transform.rotation.eulerAngles;
    }

    void Update()
    {
        moving = Moving();
        if (tr.position.y < 0)
        {
            Destroy(this);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (Sound)
        {
            GetComponent<AudioSource>().clip = diceAudio1;
            GetComponent<AudioSource>().Play();
        }
    }

    /// <summary>
    /// Stores the new pose after taking the difference, so calling it once per frame gives
    /// per-frame deltas. It returns true only when both position and rotation changed by more than
    /// 0.001, so a die that slides without turning counts as still.
    /// </summary>
    bool Moving()
    {
        Vector3 dp = transform.position - lastPos;
        lastPos = transform.position;

        Vector3 dr = transform.rotation.eulerAngles - lastRot;
        lastRot = transform.rotation.eulerAngles;

        return (dp.magnitude > 0.001 && dr.magnitude > 0.001);
    }

    public bool IsMoving()
    {
        return (moving);
    }

    /// <summary>
    /// The horizontal force signs point back toward 0 on each axis: a die at x = 2, z = -1 gets
    /// xdir = -1 and zdir = 1. Each force and torque component is drawn independently between
    /// forceMin and forceMax.
    /// </summary>
    public void RollDice()
    {
        GetComponent<Rigidbody>().mass = 0.1f;
		xdir = 1;
		zdir = 1;
		if (transform.position.x>0) xdir = -1;
		if (transform.position.z>0) zdir = -1;

		rrX =  Random.Range(forceMin, forceMax);
		rrY =  Random.Range(forceMin, forceMax);
		rrZ =  Random.Range(forceMin, forceMax);

		GetComponent<Rigidbody>().AddForce(xdir*rrX, rrY, zdir*rrZ);
        GetComponent<Rigidbody>().AddTorque(Random.Range(forceMin, forceMax), Random.Range(forceMin, forceMax), Random.Range(forceMin, forceMax), ForceMode.Impulse);
    }

    /// <summary>
    /// A face is read only when the die is still and its x angle is within 8 degrees of 0, 90 or
    /// 270; the z angle then picks the face with the same tolerance. Example: x = 3, z = 95 gives
    /// 1, and x = 88, z = 355 gives 3.
    /// </summary>
    public int Calculate()
    {
        rotX = tr.localEulerAngles.x;
        rotZ = tr.localEulerAngles.z;

        if (moving == false)
        {
            GetComponent<Rigidbody>().mass = 0.1f;
            if ((tr.localEulerAngles.x >= -8 && tr.localEulerAngles.x <= 8) ||
                (tr.localEulerAngles.x >= 352))
            {
                if (tr.localEulerAngles.z >= 172 && tr.localEulerAngles.z <= 188)
                {
                    value = 2;
                    return (2);
                }
                if (tr.localEulerAngles.z >= 82 && tr.localEulerAngles.z <= 98)
                {
                    value = 1;
                    return (1);
                }
                if (tr.localEulerAngles.z >= 262 && tr.localEulerAngles.z <= 278)
                {
                    value = 6;
                    return (6);
                }
                if ((tr.localEulerAngles.z >= -8 && tr.localEulerAngles.z <= 8) ||
                    (tr.localEulerAngles.z >= 352))
                {
                    value = 5;
                    return (5);
                }
            }
            else
            if (tr.localEulerAngles.x >= 82 && tr.localEulerAngles.x <= 98)
            {
                if ((tr.localEulerAngles.z >= -8 && tr.localEulerAngles.z <= 8) ||
                    (tr.localEulerAngles.z >= 352))
                {
                    value = 3;
                    return (3);
                }
            }
            else
            if (tr.localEulerAngles.x >= 262 && tr.localEulerAngles.x <= 278)
            {
                if ((tr.localEulerAngles.z >= -8 && tr.localEulerAngles.z <= 8) ||
                    (tr.localEulerAngles.z >= 352))
                {
                    value = 4;
                    return (4);
                }
            }
        }
        // A moving die, or a pose that matches no face, ends here: mass rises to 1 and a small
        // push may let it settle, and -1 means no reading.
        GetComponent<Rigidbody>().mass = 1;
        GetComponent<Rigidbody>().AddForce(-10, -10, -10);
        value = -1;
        return (-1);
    }
}
