using UnityEngine;

public class Savable : MonoBehaviour {
	protected const string savePath = "save.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER";
	protected string tag = string.Empty;
	protected string mySavePath = string.Empty;


    /// <summary>
    /// Call Save() and Load()
    /// 
    /// You have to Call Save() either in OnDisable() or OnApplicationQuit()
    /// </summary>

	void OnApplicationQuit () {
        Save();
    }
    
	/// <summary>
	/// Pausing saves, since a paused mobile app can be closed without OnApplicationQuit ever
	/// running; unpausing calls Resume instead.
	/// </summary>
	void OnApplicationPause (bool pauseStatus) {
		if (pauseStatus) {
			Save ();
		} else {
			Resume ();
		}
	}

	public virtual void Save () {
	}

	protected virtual void Load () {
	}

	protected virtual void Resume () {
	}

}
