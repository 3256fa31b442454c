using UnityEngine;

/// <summary>
/// Game Manager - persists throughout the app
/// </summary>
public class GameManager : MonoBehaviour 
{
#region STATIC
	/// <summary>
	/// Singleton GameManager instance
	/// </summary>
    public static GameManager Instance; 
#endregion
	
#region UNITY

	/// <summary>
	/// Raises the awake event.
	/// </summary>
    void Awake()
	{
        Debug.Log("GameManager Awake");
        // The last Awake to run sets Instance. DontDestroyOnLoad keeps this object across scene
        // loads.
        Instance = this;
        DontDestroyOnLoad(this);
	}
#endregion UNITY

#region AD
    /// <summary>
    /// Always returns false.
    /// </summary>
    public bool IsAdFree()
	{
		return false;
    }
 #endregion    
}
