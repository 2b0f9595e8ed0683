using UnityEngine;

public class ItemScript : MonoBehaviour
{

    private GameObject image;
    private GameObject image2;


	void Awake () {

        // Relies on child order: child 2 is the mask that IsShowMask toggles, and child 1 is the
        // selection mark.
        image = gameObject.transform.GetChild(2).gameObject;
        image2 = gameObject.transform.GetChild(1).gameObject;
    }

    private void Start()
    {
        if (gameObject.name == "Black")
        {
            image.SetActive(false);
        }
    }


    // Update is called once per frame
    void Update () {
        if (gameObject.name == MenuScript.showPlayer)
        {
            image2.SetActive(true);
        }
        else
        {
            image2.SetActive(false);
        }

        IsShowMask();
    }

    public void IsShowMask()
    {
        // Only a saved value of 2 hides the mask. Any other value, including a missing key, shows
        // it.
        if (PlayerPrefs.GetInt(gameObject.name)==2)
        {
            image.SetActive(false);
        }
        else
        {
            image.SetActive(true);
        }
    }

}
