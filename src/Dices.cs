/*
 * Spawns the dice tagged Dice, watches them, and draws their total on screen. Awake loads color
 * and sound settings and sizes the label from the screen height. Start and Update respawn all dice
 * whenever the spawned or found count differs from diceCount. OnGUI cycles through the shared
 * moving and calculated flags: it shows a not-ready label while any die moves, reads every die
 * once they stop, then shows the total and broadcasts the values.
 */
using UnityEngine;

public class Dices : MonoBehaviour
{
	public const int MAXNUMBEROFDICES = 12;
	/// <summary>
	/// Face values in the order the dice were found; slots past the last die read stay 0.
	/// </summary>
	public int[] diceValues;
	public int diceCount = 2;

	public GUIStyle summaryNormal;
	public GUIStyle summaryNotReady;
	public GameObject dicePrefab;
	public Transform spawnObject;
	public int initializedCount = 0;

	Rect summaryRect;
	Rect summaryShadowRect;
	GUIStyle summaryShadow;
	public bool moving;
	public bool calculated;
	public int totalValue;
	Color diceColor;
	bool sounds;
	int calcCount;

	void Awake()
	{
		diceValues = new int [MAXNUMBEROFDICES];
		diceColor.r = PlayerPrefs.GetFloat ("DiceColorR", 1.095271f);
		diceColor.g = PlayerPrefs.GetFloat ("DiceColorG", 1.103114f);
		diceColor.b = PlayerPrefs.GetFloat ("DiceColorB", 0.1031138f);
		diceColor.a = PlayerPrefs.GetFloat ("DiceColorA", 2f);

		if (PlayerPrefs.HasKey ("Settings")) {
			// Once settings are saved, sound is on only if a Sounds key exists; with no saved
			// settings it is on.
			sounds = PlayerPrefs.HasKey ("Sounds");
		}else{
			sounds = true;
		}

		summaryNormal.fontSize = Screen.height / 10;
		summaryNotReady.fontSize = Screen.height / 10;

		summaryRect = new Rect(summaryNormal.margin.left, 
			summaryNormal.margin.top, 
			Screen.width - summaryNormal.margin.left - 
			summaryNormal.margin.right, 
			summaryNormal.fontSize + summaryNormal.margin.top + 
			summaryNormal.margin.bottom);

		summaryShadowRect = new Rect(
			summaryRect.x + 2, 
			summaryRect.y + 2, 
			summaryRect.width, 
			summaryRect.height);

		summaryShadow =  new GUIStyle(summaryNormal);
		summaryShadow.normal.textColor = Color.black;

	}

	void Start() {
		InitializeDices ();
	}

	/// <summary>
	/// Removes all Dice-tagged objects, reloads diceCount and spawns that many dice in rows of
	/// five. Example: die 7 goes in row 1, slot 2, offset 3.5 in x and 6.2 in z.
	/// </summary>
	void InitializeDices() {
		int numRows = 0;
		moving = false;
		calculated = false;

		diceCount = PlayerPrefs.GetInt("DiceCount", 2);
		GameObject[] dices = GameObject.FindGameObjectsWithTag("Dice");
		foreach (GameObject d in dices) {
			Destroy (d);
		}
		initializedCount = 0;
		for (int i=0; i<diceCount; i++) {
			
			if (i>0 && i%5==0) {
				numRows++;
			}
			float x = spawnObject.position.x + numRows * 3.5f;
			float y = spawnObject.position.y;
			float z = spawnObject.position.z + ( i % 5) * 3.1f;
			Quaternion rotation = Quaternion.Euler(
				                      Random.Range(0,358),
				                      Random.Range(0,358),
				                      Random.Range(0,358)
			                      );
			initializedCount++;
			GameObject die = Instantiate(dicePrefab, new Vector3(x,y,z), rotation) as GameObject;

			if (die) {
				Transform diceCube = die.transform.Find("Dice002");
				if (diceCube){
					diceCube.GetComponent<Renderer>().material.color = diceColor;
				}
				Dice customDice = (Dice) die.GetComponent(typeof(Dice));
				if (customDice!=null){
					customDice.Sound = sounds;
				}
			}
		}
	}

	/// <summary>
	/// This only ever sets moving; OnGUI clears it. A die whose Dice component was removed after
	/// falling below y = 0 lowers calcCount, which forces a respawn.
	/// </summary>
	void Update() {
		if (initializedCount != diceCount) {
			InitializeDices ();
		}
		calcCount = 0;
		GameObject[] dices = GameObject.FindGameObjectsWithTag("Dice");
		foreach (GameObject d in dices) {
			if (d) {
				Dice customDice = (Dice) d.GetComponent(typeof(Dice));
				if (customDice!=null) {
					calcCount++;
					if (customDice.IsMoving()){
						moving = true;
					}
				}
			}
		}
		if (calcCount != diceCount) {
			InitializeDices();
		}
	}

	void OnGUI() {
		GUIStyle summary = summaryNormal;
		string text = "--";

		// Clears moving and sets it again only if some die still moves. Once every die has
		// stopped, the next frame reaches the calculation branch with calculated false.
		if (moving) {
			calculated = false;
			summary = summaryNotReady;
			moving = false;
			GameObject[] dices = GameObject.FindGameObjectsWithTag("Dice");
			foreach (GameObject d in dices) {
				if (d) {
					Dice customDice = (Dice) d.GetComponent(typeof(Dice));
					if (customDice && customDice.IsMoving()){
						moving = true;
						break;
					}
				}
			}
		}else
		if (calculated) {
			if (totalValue>0) {
				text = totalValue.ToString();
			}else{
				summary = summaryNotReady;
			}
		}else{
			// Sets calculated first, so the dice are read only once per settle. A die returning -1
			// ends the loop with totalValue -1, and the label stays not ready until movement is
			// seen again.
			summary = summaryNotReady;
			totalValue = 0;
			calculated = true;
			for (int i =0; i<MAXNUMBEROFDICES; i++) {
				diceValues[i]=0;
			}
			int c = 0;
			GameObject[] dices = GameObject.FindGameObjectsWithTag("Dice");
			foreach (GameObject d in dices) {
				if (d) {
					Dice customDice = (Dice) d.GetComponent(typeof(Dice));
					if (customDice) {
						int v = customDice.Calculate ();
						if (v>0) {
							totalValue += v;
						}else{
							totalValue = -1;
							break;
						}
						diceValues[c]=v;
						c++;
					}
				}
			}
			if (totalValue>0){
				// Broadcasts only when every die gave a face and GUIControl has no parent; it does
				// not fail if nothing receives the message.
				GameObject diceInterface = GameObject.Find ("GUIControl");
				if (diceInterface && diceInterface.transform.parent== null){
					diceInterface.gameObject.BroadcastMessage("OnDiceInfoReady",diceValues,SendMessageOptions.DontRequireReceiver);
				}
			}
		}
			
		GUI.Label(summaryShadowRect, text, summaryShadow);
		GUI.Label(summaryRect, text, summary);
	}

	void OnChangeColor(Color col) {
		diceColor = col;
		GameObject[] dices = GameObject.FindGameObjectsWithTag("Dice");
		foreach (GameObject d in dices) {
			if (d) {
				Transform diceCube = d.transform.Find("Dice002");
				if (diceCube != null){
					diceCube.GetComponent<Renderer>().material.color = diceColor;
				}
			}
		}
	}

	/// <summary>
	/// A changed count no longer matches initializedCount, so the next Update respawns the dice.
	/// </summary>
	void OnDiceCount(int count) {
		if (diceCount != count) {
			diceCount = count;
		}
	}

	void OnSounds(bool s) {
		if (s != sounds) {
			sounds = s;
			GameObject[] dices = GameObject.FindGameObjectsWithTag("Dice");
			foreach (GameObject d in dices) {
				if (d) {
					Dice customDice = (Dice) d.GetComponent(typeof(Dice));
					if (customDice) {
						customDice.Sound = sounds;
					}
				}
			}
		}
	}
}
