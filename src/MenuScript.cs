/*
 * Runs the main menu. On start it sends an ad event, shows the cross-promotion button, and
 * restores the saved mute state and selected skin from PlayerPrefs. The shop panel swaps
 * visibility with the logo, start buttons and cross-promotion button. Picking a skin requests a
 * reward video, and a successful result stores and selects that skin. The static isInfinite and
 * showPlayer carry the chosen mode and skin into the Play scene, where PlayerController reads
 * showPlayer. The PlayerPrefs key "FirstGame" reads as 1 until a normal play or a successful video
 * writes 2.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuScript : MonoBehaviour
{
    public Image musicBtn;
    public Sprite musicOn;
    public Sprite musicOff;
    public AudioSource bgMusic;
    public GameObject moerGame;
    /// <summary>
    /// Static, so its value survives the load of the Play scene; both play handlers set it just
    /// before loading.
    /// </summary>
    public static bool isInfinite = false;

    #region Shop
    public GameObject shopButton,shopBackButton,shopMenu;

    public GameObject Logo;
    public GameObject startButton1;
    public GameObject startButton2;
    public GameObject BgImage;
    #endregion
    /// <summary>
    /// This is the skin key that PlayerController switches on. "Black" is the fallback when
    /// PlayerPrefs has no "showPlayer" entry.
    /// </summary>
    public static string showPlayer = "Black";
    public static int firstGame = 0;
    void Start()
    {
        ADInterface.Instance.SendADEvent(ADType.CPAD, ADSpot.Main);
        IsShowMoerGame();
        CheckMusicState();
        // A missing key returns 1, so a fresh install counts as a first game.
        firstGame = PlayerPrefs.GetInt("FirstGame", 1);
        if (firstGame == 1)
        {
            // Grants "Black" with the same value 2 that VideoPass writes on an unlock, and selects
            // it. This repeats on every menu start until "FirstGame" becomes 2.
            PlayerPrefs.SetInt("Black",2);
            PlayerPrefs.SetString("showPlayer", "Black");
        
        }
        // Reads after the first-game write, so on a first game the selection always comes back as
        // "Black".
        showPlayer = PlayerPrefs.GetString("showPlayer", showPlayer);
    }

    public void IsShowMoerGame()
    {
        moerGame.SetActive(true);
    }
    
    #region Shop
    public void ShopButton_Onclick()
    {
        shopMenu.SetActive(true);
        shopButton.SetActive(false);
        Logo.SetActive(false);
        startButton1.SetActive(false);
        startButton2.SetActive(false);
        BgImage.SetActive(true);
        moerGame.SetActive(false);

    }
    /// <summary>
    /// Holds the chosen skin between the ad request and the VideoPass callback, because the
    /// callback only receives a bool.
    /// </summary>
    protected string skinName;
    public void ShopItem_OnClick(string skin)
    {
        skinName = skin;
        // VideoPass is handed over as the callback for the reward video result.
        ADInterface.Instance.SendADVideoEvent(ADType.RewardVideoAD, ADSpot.Skin, VideoPass);          


    }

    public void VideoPass(bool res)
    {
        if (res)
        {
            // Only these six names change the selection. Any other string falls through and still
            // reaches the "FirstGame" write below.
            switch (skinName)
            {
                case "Blue":
                    showPlayer = skinName;
                    PlayerPrefs.SetInt(skinName, 2);
                    PlayerPrefs.SetString("showPlayer", showPlayer);
                    break;
                case "Blue2":
                    showPlayer = skinName;
                    PlayerPrefs.SetInt(skinName, 2);
                    PlayerPrefs.SetString("showPlayer", showPlayer);
                    break;
                case "Blue3":
                    showPlayer = skinName;
                    PlayerPrefs.SetInt(skinName, 2);
                    PlayerPrefs.SetString("showPlayer", showPlayer);
                    break;
                case "Black":
                    showPlayer = skinName;
                    PlayerPrefs.SetInt(skinName, 2);
                    PlayerPrefs.SetString("showPlayer", showPlayer);
                    break;
                case "Orange":
                    showPlayer = skinName;
                    PlayerPrefs.SetInt(skinName, 2);
                    PlayerPrefs.SetString("showPlayer", showPlayer);
                    break;
                case "Yellow":
                    showPlayer = skinName;
                    PlayerPrefs.SetInt(skinName, 2);
                    PlayerPrefs.SetString("showPlayer", showPlayer);
                    break;
                default:
                    break;
            }
        }
        else
        {

            // A false result leaves both the selection and "FirstGame" untouched.
            return;
        }
        // Once this is 2, Start no longer resets the selection to "Black".
        PlayerPrefs.SetInt("FirstGame", 2);
    }

    public void ShopBackButton_Onclick()
    {
        // Reverses each visibility change made in ShopButton_Onclick.
        shopButton.SetActive(true);
        shopMenu.SetActive(false);
        Logo.SetActive(true);
        startButton1.SetActive(true);
        startButton2.SetActive(true);
        BgImage.SetActive(false);
        IsShowMoerGame();
    }
    #endregion
    void CheckMusicState()
    {
        // A missing key counts as 1, so music starts unmuted on a fresh install.
        if (PlayerPrefs.GetInt("MusicState", 1) == 1)
        {
            musicBtn.sprite = musicOn;
            bgMusic.mute = false;
        }
        else
        {
            musicBtn.sprite = musicOff;
            bgMusic.mute = true;
        }
    }
    #region 交叉推广按钮  直接PlatformSetting
    public void OnClickMoerGameButton()
    {
        PlatformSetting.Instance.MoreGame();
    }
    #endregion
    
    #region 按钮点击事件
    public void MusicBtn_Onclick()
    {
        // The button sprite serves as the toggle state, so CheckMusicState must run first to match
        // the sprite to the saved value.
        if (musicBtn.sprite == musicOn)
        {
            musicBtn.sprite = musicOff;
            PlayerPrefs.SetInt("MusicState", 0);
            bgMusic.mute = true;
        }
        else
        {
            musicBtn.sprite = musicOn;
            PlayerPrefs.SetInt("MusicState", 1);
            bgMusic.mute = false;
        }
    }
    public void PlayBtn_Onclick()
    {
        // Only the normal mode marks the first game as done; the infinite handler does not write
        // "FirstGame".
        PlayerPrefs.SetInt("FirstGame", 2);
        isInfinite = false;
        SceneManager.LoadScene("Play");
    }
    public void PlayBtn_Onclick_Infinite()
    {
        isInfinite = true;
        SceneManager.LoadScene("Play");
    }
    #endregion
}
