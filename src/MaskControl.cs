using UnityEngine;
using UnityEngine.SceneManagement;

public class MaskControl : MonoBehaviour {

    // Use this for initialization
    public GameObject tip;
    public GameObject copyright;
    void Start () {
        ADInterface.Instance.Init();
        BuildSetting.Instance.IsShowCopyrightEvent += ChangeCopyright;

        // Other languages go to Menu at once. Chinese keeps the splash for 2 seconds.
        if (BuildSetting.Instance.language != Language.Chinese)
        {
            HideMask();
        }
        Invoke("HideMask", 2);
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void ChangeCopyright(bool isShow)
    {
        copyright.SetActive(isShow);
    }

    public void HideMask()
    {
        SceneManager.LoadScene("Menu");
    }

}
