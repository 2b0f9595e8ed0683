/*
 * Controls the player in the Play scene. Awake picks the skin's animator from
 * MenuScript.showPlayer. TouchDown sets a flag that Update consumes: it applies the jump velocity
 * and sets GameController.speedMove to 0 while the player is airborne. Update also clamps the
 * height, and on landing restores the speed and zero gravity. Touching an Obstacle while not
 * unbeatable freezes the player, shows the skin's particle and calls GameController.Over after 2.5
 * seconds. A successful revive video undoes those steps and blinks the player while isReviving is
 * set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
public class PlayerController : MonoBehaviour
{
    #region Pointer
    /// <summary>
    /// Static singleton: Awake keeps the first instance and destroys the GameObject of any later
    /// one.
    /// </summary>
    public static PlayerController Instance = null;
    [SerializeField]
    private Animator m_playerAnim;
    [SerializeField]
    private Rigidbody2D m_playerRigid2D;
    [SerializeField]
    private EdgeCollider2D m_playerCollider2D;
    [SerializeField]
    private SpriteRenderer m_playerRender;
    public List<GameObject> m_particle;

    #endregion
    #region Raw Values
    [SerializeField]
    private float m_jumpForce;

    [SerializeField]
    private Vector3 m_originalPos;

    [SerializeField]
    private Vector3 m_highestPos;
    #endregion

    #region Private variables
    private int m_jumpHash;
    /// <summary>
    /// Set by TouchDown and cleared on the next Update, so several taps in one frame give a single
    /// jump.
    /// </summary>
    private bool touch;
    private bool isDie;
    #endregion

    public Animator player_blue;

    public static bool isReviving;
    public float shake;
    public static bool isUnbeatable;
    public AnimatorOverrideController[] animatorOverrideControllers;





    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != null)
        {
            // Destroy is deferred to the end of the frame, so ShowPlayer below still runs on the
            // duplicate.
            Destroy(gameObject);
        }
        

        ShowPlayer();
    }
    #region Show Skins
    public void ShowPlayer()
    {
        // Index order is Black 0, Blue 1, Orange 2, Yellow 3, Blue2 4, Blue3 5, and unknown names
        // fall back to 0, so the array needs six entries. Because this runs in Awake, showPlayer
        // must be set before the scene loads.
        switch (MenuScript.showPlayer)
        {
            case "Blue":
                this.gameObject.GetComponent<Animator>().runtimeAnimatorController = animatorOverrideControllers[1];
                break;
            case "Black":
                this.gameObject.GetComponent<Animator>().runtimeAnimatorController = animatorOverrideControllers[0];
                break;
            case "Blue2":
                this.gameObject.GetComponent<Animator>().runtimeAnimatorController = animatorOverrideControllers[4];
                break;
            case "Blue3":
                this.gameObject.GetComponent<Animator>().runtimeAnimatorController = animatorOverrideControllers[5];
                break;
            case "Yellow":
                this.gameObject.GetComponent<Animator>().runtimeAnimatorController = animatorOverrideControllers[3];
                break;
            case "Orange":
                this.gameObject.GetComponent<Animator>().runtimeAnimatorController = animatorOverrideControllers[2];
                break;
            default:
                this.gameObject.GetComponent<Animator>().runtimeAnimatorController = animatorOverrideControllers[0];
                break;
        }
    }
    #endregion
    void Start()
    {

        SetUp();
    
    
    }

    void SetUp()
    {
        
        m_jumpHash = Animator.StringToHash("Jump");
 
    }

    void Update()
    {
        if (!isDie)
        {
            if (touch)
            {
                touch = false;
                m_playerAnim.SetBool(m_jumpHash, true);
                // Keeps the horizontal velocity and replaces the vertical one, so a tap in mid-air
                // resets the rise instead of adding to it.
                m_playerRigid2D.velocity = new Vector2(m_playerRigid2D.velocity.x, m_jumpForce);
                // Scrolling stops while airborne; CheckFallDown puts OriginalSpeedMove back on
                // landing.
                GameController.Instance.speedMove = 0f;
            }

            CheckPlayerPosition();
            CheckFallDown();

        }

        // Runs whether or not isDie is set.
        if (isReviving)
        {
            shake += Time.deltaTime;
            // Uses the fractional part of shake. At shake 1.3 it is 0.3, inside 0.2 to 0.4, so the
            // player is hidden; at 1.5 it is shown. The sprite therefore hides twice per second
            // for 0.2 seconds each.
            if ((shake % 1 > 0.2f && shake % 1 < 0.4f) || (shake % 1 > 0.6f && shake % 1 < 0.8f))
            {
                m_playerRender.enabled = false;
                
            }
            else
            {
                m_playerRender.enabled = true;
                

            }
        }
    }

    #region Control mode

    #region UI control
    public void TouchDown()
    {
        touch = true;
        // Gravity is switched on only for a jump; CheckFallDown sets it back to 0 so the player
        // rests at m_originalPos.
        m_playerRigid2D.gravityScale = 1;
        if (PlayerPrefs.GetInt("MusicState", 1) == 1)
        {
            UIManager.Instance.jump.Play();
        }
    }

    #endregion
    #endregion

    #region Check Player Position

    void CheckPlayerPosition()
    {

        // Snaps the whole local position, including x and z, to the stored vector, not just y.
        if (this.transform.localPosition.y >= m_highestPos.y)
        {
            this.transform.localPosition = m_highestPos;
        }

        if (this.transform.localPosition.y <= m_originalPos.y)
        {                                                  
            this.transform.localPosition = m_originalPos;
        }
    }
    #endregion

    #region CheckFallDown
    void CheckFallDown()
    {
        // A velocity at or below zero covers both the apex and the fall, but speed returns only
        // once the player is at or below rest height.
        if (m_playerRigid2D.velocity.y <= 0)
        {
            m_playerAnim.SetBool(m_jumpHash, false);

            if (this.transform.localPosition.y <= m_originalPos.y)
            {
                GameController.Instance.speedMove = GameController.Instance.OriginalSpeedMove;
                m_playerRigid2D.gravityScale = 0;

            }
        }
    }
    #endregion
    #region Video Button
    public void OnClickVideoButton()
    {
        // OnClickBuuton receives the reward video result.
        ADInterface.Instance.SendADVideoEvent(ADType.RewardVideoAD, ADSpot.Revive, OnClickBuuton);
    }

    public void OnClickBuuton(bool res)
    {
        if (res)
        {
            // Undoes the death steps from OnTriggerEnter2D. The particle order here is Black 0,
            // Blue 1, Blue2 2, Blue3 3, Orange 4, Yellow 5, which differs from the animator order
            // and must match the death switch.
            m_playerRigid2D.isKinematic = false;
            m_playerCollider2D.enabled = true;
            m_playerRender.enabled = true;
            UIManager.Instance.flash.SetActive(false);
            switch (MenuScript.showPlayer)
            {
                case "Blue":
                    m_particle[1].SetActive(false);
                    break;
                case "Black":
                    m_particle[0].SetActive(false);
                    break;
                case "Blue2":
                    m_particle[2].SetActive(false);
                    break;
                case "Blue3":
                    m_particle[3].SetActive(false);
                    break;
                case "Yellow":
                    m_particle[5].SetActive(false);
                    break;
                case "Orange":
                    m_particle[4].SetActive(false);
                    break;
                default:
                    m_particle[0].SetActive(false);
                    break;
            }
            // Sets a fixed speed of 7 rather than OriginalSpeedMove.
            GameController.Instance.speedMove = 7;
            isDie = false;
            isReviving = true;
            isUnbeatable = true;
            UIManager.Instance.PlayGame();
            // Invulnerability lasts 3 seconds, or to the end of the invincible skill if that is on.
            // EndRevive is called by name, so renaming it breaks this call. EndRevive resets shake so
            // the next blink starts at phase 0.
            Invoke("EndRevive",3);
        }
        else
        {
   
            return;
        }
    }
    public void EndRevive()
    {
        isReviving = false;
        shake = 0;
        isUnbeatable = UIManager.Instance.isInvincibleButton;
    }
    /// <summary>
    /// Color uses the alpha in the 0 to 1 range.
    /// </summary>
    public void ChangePlayerC(float alpha)
    {
       // Color is a struct, so the copy is changed and then written back; editing tempC alone
       // would not affect the renderer.
       Color tempC = this.gameObject.GetComponent<SpriteRenderer>().color;
        Debug.Log(tempC);
        tempC.a = alpha;
        Debug.Log(tempC);
        this.gameObject.GetComponent<SpriteRenderer>().color = tempC;

    }
    #endregion

    #region Collision Detection
    void OnTriggerEnter2D(Collider2D other)
    {
        // The flag is static, so the check holds for the player instance that is currently active.
        if (!PlayerController.isUnbeatable)
        {
            // Triggers without the "Obstacle" tag are ignored.
            if (other.tag == "Obstacle")
            {
                if (PlayerPrefs.GetInt("MusicState", 1) == 1)
                {
                    UIManager.Instance.hit.Play();
                }
                isDie = true;
                GameController.Instance.speedMove = 0;
                // Making the body kinematic and disabling the collider stop physics and further
                // triggers. The hidden renderer leaves only the particle visible.
                m_playerRigid2D.isKinematic = true;
                m_playerCollider2D.enabled = false;
                m_playerRender.enabled = false;
                UIManager.Instance.flash.SetActive(true);
                switch (MenuScript.showPlayer)
                {

                    case "Blue":
                        m_particle[1].SetActive(true);
                        break;
                    case "Black":
                        m_particle[0].SetActive(true);
                        break;
                    case "Blue2":
                        m_particle[2].SetActive(true);
                        break;
                    case "Blue3":
                        m_particle[3].SetActive(true);
                        break;
                    case "Yellow":
                        m_particle[5].SetActive(true);
                        break;
                    case "Orange":
                        m_particle[4].SetActive(true);
                        break;
                    default:
                        m_particle[0].SetActive(true);
                        break;
                }
                // Over runs 2.5 seconds later through a coroutine on this component.
                StartCoroutine(GameOverShow());
            }
        }
    }
    #endregion

    IEnumerator GameOverShow()
    {
        // WaitForSeconds uses scaled time, so a time scale of 0 would pause this countdown.
        yield return new WaitForSeconds(2.5f);
        GameController.Instance.Over();


    }
}
