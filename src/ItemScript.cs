/*
 * Shows one item's selection mark and lock according to its game object name. The mark child is
 * shown when the name equals MenuScript.showPlayer. The lock child is hidden only when PlayerPrefs
 * stores 2 under that name; both are rechecked every frame.
 */
using UnityEngine;

public class ItemScript : MonoBehaviour
{

    private GameObject lockImage;
    private GameObject markImage;


	void Awake () {

        // Depends on child order: index 1 is the mark and index 2 is the lock.
        lockImage = gameObject.transform.GetChild(2).gameObject;
        markImage = gameObject.transform.GetChild(1).gameObject;
    }

    private void Start()
    {
        if (gameObject.name == "Black")
        {
            lockImage.SetActive(false);
        }
    }


    // Update is called once per frame
    void Update () {
        if (gameObject.name == MenuScript.showPlayer)
        {
            markImage.SetActive(true);
        }
        else
        {
            markImage.SetActive(false);
        }

        IsShowMask();
    }

    public void IsShowMask()
    {
        if (PlayerPrefs.GetInt(gameObject.name)==2)
        {
            lockImage.SetActive(false);
        }
        else
        {
            lockImage.SetActive(true);
        }
    }

}
