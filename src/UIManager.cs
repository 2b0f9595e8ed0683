/*
 * Runs the HUD and menus of a level: it swaps score, skill buttons and pause, complete and
 * game-over panels, freezing play with Time.timeScale = 0 when a panel opens and setting it back
 * to 1 before resuming or loading a scene. Level number, best score and music state live in
 * PlayerPrefs. Each frame Update turns the speed button's hold state into GameController's base
 * speed and, once a rewarded video has unlocked invincibility, runs the cooldown overlay.
 * Invincibility goes: click, reward video, VideoPass unlocks, then each later click calls UseSkil,
 * which starts the cooldown and the effect that NoInvincibleButton undoes after 5 seconds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIManager : MonoBehaviour
{
    public GameObject flash;
    public GameObject gameOverMenu;
    /// <summary>
    /// Static, so other scripts reach the scene's manager through it; Awake keeps the first
    /// instance.
    /// </summary>
    public static UIManager Instance = null;
    public GameObject scoreInGame;
    public GameObject pauseBtn;
    public GameObject pauseMenu;
    public GameObject completeMenu;
    public GameObject topMenu;
    public GameObject SpeedSkill;
    public GameObject InvincibleSkill;
    public Image musicBtn;
    public Sprite musicOn, musicOff;
    public Text scoreTextInGame, scoreTextInGameOver, scoreTextInGameComplete, scoreTextNextLevel, bestScoreText, LevelText;
    public AudioSource bgMusic; // Controls the background music of the game
    public AudioSource hit; // Controls the sound effects when the character is injured
    public AudioSource jump; // Controls the sound effects when the character jump

    private bool isSpeedButtonDown;
    private float lastTime;
    /// <summary>
    /// Static and reset in Start, so each scene load needs a new rewarded video before the skill
    /// works.
    /// </summary>
    public static bool IsVideoInvincible;
    private float currentTime;
    public Text skillCDText;
    public Image VideoIamge, Mask;
    /// <summary>
    /// Cooldown length in seconds; the effect itself lasts 5 seconds, so with the default 10 the
    /// button stays locked 5 seconds after the effect ends.
    /// </summary>
    public float coldTime=10f;

    /// <summary>
    /// True while the invincibility effect runs; VideoPass checks it before unlocking.
    /// </summary>
    public bool isInvincibleButton;

    // Initialization
    void Awake()
    {
        // Looked up by object name, so the scene needs an object named exactly "Background Music"
        // with an AudioSource.
        bgMusic = GameObject.Find("Background Music").GetComponent<AudioSource>();
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != null)
        {
            Destroy(gameObject); // Enable only one UIManager
        }
        // Starts with an empty cooldown overlay.
        Mask.fillAmount = 0;
        skillCDText.text = null;
    }

    void Start()
    {
        // The level label is shown only in level mode; infinite runs hide it.
        if (!MenuScript.isInfinite)
        {
            LevelText.text = "关卡:" + PlayerPrefs.GetInt("Level", 1);
        }
        else
        {
            LevelText.gameObject.SetActive(false);
        }
        CheckMusicState();
        ShowVideo();
        IsVideoInvincible = false;
    }

    // Check background music state
    void CheckMusicState()
    {
        // A missing key reads as 1, so music starts unmuted.
        if (PlayerPrefs.GetInt("MusicState", 1) == 1) // Play
        {
            musicBtn.sprite = musicOn;
            bgMusic.mute = false;
        }

        else // Mute
        {
            musicBtn.sprite = musicOff;
            bgMusic.mute = true;
        }
    }
    void Update()
    {
        ChangeSpeed();
        if (IsVideoInvincible)
        {
            // The cooldown only ticks after the video has unlocked the skill.
            SkillTimeCalculator();
        }
    }

    // ------------------------------ Action ------------------------------

    // Game start
    public void PlayGame()
    {
        Time.timeScale = 1;  // revert game state
        scoreInGame.SetActive(true); // show score
        SpeedSkill.SetActive(true);
        InvincibleSkill.SetActive(true);
        pauseBtn.SetActive(true); // show pause button
        gameOverMenu.SetActive(false); // show gameplay interface
        completeMenu.SetActive(false);
    }

    // Game is complete
    public void GameComplete(float score)
    {
        // Passes ADSpot.Complete with the scene video request; Over does the same with
        // ADSpot.Fail.
        ADInterface.Instance.SendADEvent(ADType.SceneVideoAD, ADSpot.Complete);
        Time.timeScale = 0; // pasue game
        GameController.isComplete = true; // mark level complete
        scoreInGame.SetActive(false);
        SpeedSkill.SetActive(false);
        InvincibleSkill.SetActive(false);
        pauseBtn.SetActive(false);

        int lvl = PlayerPrefs.GetInt("Level", 1); // Detect current level
        // The level goes up as soon as the panel opens, so Restart loads the next level.
        PlayerPrefs.SetInt("Level", lvl + 1); // Level +1
        scoreTextInGameComplete.text = score + "";

        float bestScore = PlayerPrefs.GetFloat("BestScore", 0); // Record the highest score
        if (bestScore < score)
        {
            // Unlike Over, this path stores the best score without showing it.
            PlayerPrefs.SetFloat("BestScore", score);
        }

        // Target for the next level, e.g. finishing level 3 shows 4 * DistancePerLevel.
        scoreTextNextLevel.text = (lvl + 1) * GameController.DistancePerLevel + "";
        completeMenu.SetActive(true);
    }

    // Game is over
    public void Over(float score)
    {
        ADInterface.Instance.SendADEvent(ADType.SceneVideoAD, ADSpot.Fail);
        Time.timeScale = 0; // pause game
        scoreInGame.SetActive(false);
        SpeedSkill.SetActive(false);
        InvincibleSkill.SetActive(false);
        pauseBtn.SetActive(false);

        scoreTextInGameOver.text = score + "";
        float bestScore = PlayerPrefs.GetFloat("BestScore", 0); // Record the highest score

        if (bestScore < score) // If currrent score is greater than the highest score
        {
            PlayerPrefs.SetFloat("BestScore", score); // Update highest score
            bestScoreText.text = score + "";
        }
        else
        {
            bestScoreText.text = bestScore + ""; // Not update highest score
        }

        gameOverMenu.SetActive(true);
    }

    // Invincible skill
    public void InvincibleButton_OnClick()
    {
        // After unlocking, clicks go straight to the skill, because VideoPass has set
        // IsVideoInvincible.
        if (IsVideoInvincible)
        {
            UseSkil();
        }
        else
        {
            // VideoPass is the callback and gets the video result as a bool.
            ADInterface.Instance.SendADVideoEvent(ADType.RewardVideoAD, ADSpot.Invincible, VideoPass);
        }
    }

    public void ShowVideo()
    {
        Mask.gameObject.SetActive(false);
        skillCDText.gameObject.SetActive(false);
        VideoIamge.gameObject.SetActive(true);
    }

    public void NoShowVideo()
    {
        Mask.gameObject.SetActive(true);
        skillCDText.gameObject.SetActive(true);
        VideoIamge.gameObject.SetActive(false);
    }

    /// <summary>
    /// The button component is disabled, not hidden, so the overlay stays visible while it counts
    /// down.
    /// </summary>
    public void UseSkil()
    {
        currentTime = coldTime;
        Mask.fillAmount = 1;
        skillCDText.text = coldTime + "";
        InvincibleSkill.GetComponent<Button>().enabled = false;
        InvincibleSkillEffect();
    }
    private void SkillTimeCalculator()
    {

        // Once time runs out this branch runs every frame and resets the same values each time.
        if (currentTime <= 0)
        {
            Mask.fillAmount = 0;
            skillCDText.text = null;
            InvincibleSkill.GetComponent<Button>().enabled = true;
            return;
        }
        // Time.deltaTime scales with Time.timeScale, so the cooldown stops while paused.
        currentTime -= Time.deltaTime;

        // 更新ui
        Mask.fillAmount = currentTime / coldTime;
        // Rounds up for display, e.g. 9.3 seconds left shows 10 and 0.2 shows 1.
        skillCDText.text = ((int)currentTime + 1) + "";
    }

    public void VideoPass(bool res)
    {
        if (res)
        {
            // A success that arrives while the effect runs leaves the skill locked.
            if (!isInvincibleButton)
            {
                IsVideoInvincible = true;
                NoShowVideo();
            }
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// 技能buff
    /// </summary>
    public void InvincibleSkillEffect()
    {
        isInvincibleButton = true;
        PlayerController.isUnbeatable = true;

        PlayerController.Instance.ChangePlayerC(0.5f);
        // Invoke takes the method name as a string, so renaming NoInvincibleButton silently breaks
        // the timeout; the delay also uses scaled time and waits during a pause.
        Invoke("NoInvincibleButton", 5);
    }

    //Speedup button
    public void Speedbutton_OnDown(bool isDown)
    {
        isSpeedButtonDown = isDown;
        if (isSpeedButtonDown)
        {
            // Press time is kept so ChangeSpeed can tell a hold from a tap.
            lastTime = Time.time;
        }
        else if (lastTime != 0)
        {
            lastTime = 0;
        }
    }

    //Up speed
    private void ChangeSpeed()
    {
        if (isSpeedButtonDown)
        {
            // Boost starts only after a hold longer than 0.1 seconds, e.g. pressed at 3.00,
            // boosted from any frame after 3.10.
            if (Time.time - lastTime > 0.1f)
            {
                // Sets the base speed, not the live speedMove, which SpeedButton_OnUp writes
                // directly.
                GameController.Instance.OriginalSpeedMove = 15;
                Debug.Log("111");
            }
        }
        else
        {
            GameController.Instance.OriginalSpeedMove = 7;
        }

    }
    public void SpeedButton_OnUp()
    {
        // Jumping and death set speedMove to 0, so letting go then leaves the world halted.
        if (GameController.Instance.speedMove != 0)
        {
            GameController.Instance.speedMove = 7;
        }
    }
    public void NoInvincibleButton()
    {
        isInvincibleButton = false;
        PlayerController.isUnbeatable = false;

        // Sets back the 0.5f value from InvincibleSkillEffect to 1f.
        PlayerController.Instance.ChangePlayerC(1f);
    }

    // Back button
    public void BackBtn_Onclick()
    {
        Time.timeScale = 1;
        SceneManager.LoadScene("Menu");
    }

    // Music button
    public void MusicBtn_Onclick()
    {
        // The current state comes from the button sprite, so CheckMusicState must set that sprite
        // first.
        if (musicBtn.sprite == musicOn) // Mute
        {
            musicBtn.sprite = musicOff;
            PlayerPrefs.SetInt("MusicState", 0);
            bgMusic.mute = true;
        }

        else // Play
        {
            musicBtn.sprite = musicOn;
            PlayerPrefs.SetInt("MusicState", 1);
            bgMusic.mute = false;
        }
    }

    // Restart button
    public void RestartBtn_Onclick()
    {
        // Time.timeScale carries over between scene loads, so each scene-loading button sets it
        // back to 1 first.
        Time.timeScale = 1;
        SceneManager.LoadScene("Play");
    }

    // Pause button
    public void PauseBtn_Onclick()
    {
        Time.timeScale = 0;
        scoreInGame.SetActive(false);
        SpeedSkill.SetActive(false);
        InvincibleSkill.SetActive(false);
        pauseBtn.SetActive(false);
        pauseMenu.SetActive(true);
        topMenu.SetActive(true);
    }

    // Home button
    public void HomeBtn_Obclick()
    {
        Time.timeScale = 1;
        SceneManager.LoadScene("Menu");
    }

    // Play button
    public void ContinueBtn_Onclick()
    {
        // Shows again the exact set of objects PauseBtn_Onclick hid and closes both pause panels.
        Time.timeScale = 1;
        scoreInGame.SetActive(true);
        SpeedSkill.SetActive(true);
        InvincibleSkill.SetActive(true);
        pauseBtn.SetActive(true);
        pauseMenu.SetActive(false);
        topMenu.SetActive(false);
    }

    // Review button
    public void Review() { }

    // Facebook Share button
    public void FBShare() { }
}
