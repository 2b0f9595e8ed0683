/*
 * Keeps one BGMControl across scene loads: the first instance to wake becomes the shared one and
 * is kept on load, while later copies destroy their own game object.
 */
using UnityEngine;
using UnityEngine.UI;

public class BGMControl : MonoBehaviour
{
    private static BGMControl _instance;

    public static BGMControl instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<BGMControl>();
                // The instance found by the lazy lookup is also kept across scene loads, as in
                // Awake.
                DontDestroyOnLoad(_instance.gameObject);
            }
            return BGMControl._instance;
        }
    }

    private void Awake()
    {
        if (_instance == null) { _instance = this; DontDestroyOnLoad(this); }
        else if (this != _instance) Destroy(gameObject);
    }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
