/*
 * Runs a vertically scrolling run. Each frame it moves the active foreground objects by speedMove,
 * blends the background colour, spawns an obstacle when SpawnObstacle is set, and accumulates
 * distance. Start copies speedMove into OriginalSpeedMove and zeroes it, so nothing moves or
 * scores until other code sets speed again. In level mode the obstacle pool is picked by level
 * band, and in infinite mode the obstacles pool is used; IsObstacleActive indexes the same pool. A
 * coroutine starts a colour blend every 10 seconds, and in level mode reaching level *
 * DistancePerLevel calls UIManager.GameComplete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Unrounded distance from UpdateDistance; the score text, completion check and Over all use
    /// its rounded value.
    /// </summary>
    [SerializeField] private float m_distanceMove;
    /// <summary>
    /// Position from 0 to 1 along the current gradient; SetBG resets it to 0 when a blend starts
    /// and when it ends.
    /// </summary>
    [SerializeField] private float m_timeToGradient;

    /// <summary>
    /// Index in bgColor of the colour the next blend starts from.
    /// </summary>
    private int colorIndex;
    private Gradient m_gradient;
    private GradientColorKey[] m_gradientColorKey;
    private GradientAlphaKey[] m_gradientAlphaKey;

    /// <summary>
    /// True once the current blend's gradient is built, so SetBG builds it only once per blend.
    /// </summary>
    private bool setColor;
    /// <summary>
    /// True while a blend is running; set by ChangeBackground and cleared by SetBG.
    /// </summary>
    private bool changingBG;


    // Distance that each level adds to the target: level n completes at n * DistancePerLevel.
    public static int DistancePerLevel = 20;

    //*****单例******//
    public static GameController Instance;

    public Color[] bgColor;
    public SpriteRenderer background;

    public float OriginalSpeedMove { get; set; }
    public float speedMove;
    public float distanceFactor;

    public GameObject[] foreGroundBG;
    public GameObject[] obstacles;
    //依次为1,2,3关物体
    public GameObject[] obstacles1;
    public GameObject[] obstacles2;

    public bool SpawnObstacle { get; set; }

    public int level;

    /// <summary>
    /// While true, Update stops calling UpdateDistance; Start resets it so each scene counts from
    /// the start.
    /// </summary>
    public static bool isComplete;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != null)
        {
            Destroy(gameObject);
        }

        Application.targetFrameRate = 60;
    }

    private void Start()
    {
        isComplete = false;

        PlayerController.Instance.EndRevive();

        // The saved level defaults to 1 when no Level key is stored.
        level =  PlayerPrefs.GetInt("Level",1);

        OriginalSpeedMove = speedMove;
        // A zero speed also keeps Update from calling UpdateDistance.
        speedMove = 0;

        m_gradient = new Gradient();
        m_gradientColorKey = new GradientColorKey[2];
        m_gradientAlphaKey = new GradientAlphaKey[2];
        FirstObstacle();
        StartCoroutine(ChangeBackground());
    }
    /// <summary>
    /// 第一次生成物体
    /// </summary>
    private void FirstObstacle()
    {
        if (MenuScript.isInfinite==false)
        {
            // Levels 1 to 10 use obstacles1, 11 to 20 use obstacles2, and higher levels use
            // obstacles. IsObstacleActive must follow the same bands.
            if (level <= 10)
            {
                // Rounding a float from 0 to Length - 1 gives a valid index; with 5 objects the
                // value 3.6 rounds to index 3.
                obstacles1[Mathf.RoundToInt(UnityEngine.Random.Range(0f, obstacles1.Length - 1))]
                .SetActive(true);
                // Returning here keeps the fallback below from activating a second obstacle.
                return;
            }
            else if (level > 10 && level <= 20)
            {
                obstacles2[Mathf.RoundToInt(UnityEngine.Random.Range(0f, obstacles2.Length - 1))]
                .SetActive(true);
                return;
            }

            obstacles[Mathf.RoundToInt(UnityEngine.Random.Range(0f, obstacles.Length-1))]
                .SetActive(true);
        }
        else
        {
            obstacles[Mathf.RoundToInt(UnityEngine.Random.Range(0f, obstacles.Length -1 ))]
        .SetActive(true);
        }
    }

    private void Update()
    {
        ForegroundRun();
        SetBG();

        if (SpawnObstacle)
        {
            // Clearing the flag first means each request spawns one obstacle.
            SpawnObstacle = false;

            int random;
            if (MenuScript.isInfinite==false)
            {
                if (level <= 10)
                {
                    // Indices are drawn until one points at an inactive obstacle, so a running one
                    // is not restarted; the assignment inside the condition keeps the last drawn
                    // index for the next line.
                    while (IsObstacleActive(
                    random = Mathf.RoundToInt(Random.Range(0f, obstacles1.Length - 1))

                    )) ;
                    obstacles1[random].SetActive(true);
                }
                else if (level > 10 && level <= 20)
                {
                    while (IsObstacleActive(
                    random = Mathf.RoundToInt(Random.Range(0f, obstacles2.Length - 1))

                    )) ;
                    obstacles2[random].SetActive(true);
                }
                else
                {
                   while (IsObstacleActive(
                 random = Mathf.RoundToInt(Random.Range(0f, obstacles.Length - 1))
                       
                 )) ;
                 obstacles[random].SetActive(true);
                }
            }
            else
            {
                while (IsObstacleActive(
                 random = Mathf.RoundToInt(Random.Range(0f, obstacles.Length - 1))

                   )) ;
               obstacles[random].SetActive(true);
            }
        }

        // Distance grows only while moving and before completion.
        if (speedMove != 0 && isComplete == false)
            UpdateDistance();
    }

    public bool IsObstacleActive(int i)
    {
        if (MenuScript.isInfinite == false)
        {
            if (level <= 10)
            {
                return obstacles1[i].activeInHierarchy; 
            }
            else if (level > 10 && level <= 20)
            {
                return obstacles2[i].activeInHierarchy;
            }

            return obstacles[i].activeInHierarchy;
        }
        else 
            return obstacles[i].activeInHierarchy;
    }

    private void ForegroundRun()
    {
        for (int i = foreGroundBG.Length - 1; i >= 0; i--)
        {
            if (foreGroundBG[i].activeInHierarchy)
            {
                // Each active object moves on y at speedMove units per second, independent of
                // frame rate.
                foreGroundBG[i].transform.position += new Vector3(0, speedMove * Time.deltaTime, 0);
            }
        }
    }
    private void SetBG()
    {
        if (changingBG)
        {
            if (!setColor)
            {
                setColor = true;
                // Wraps around: with 3 colours and colorIndex 2, it blends bgColor[2] into
                // bgColor[0] and resets the index to 0.
                if (colorIndex + 1 == bgColor.Length)
                {
                    SetGradientBackground(bgColor[colorIndex], bgColor[0]); colorIndex = 0;
                }
                else
                {
                    SetGradientBackground(bgColor[colorIndex], bgColor[colorIndex + 1]); colorIndex++;
                }
                m_timeToGradient = 0;
            }
            if (m_timeToGradient <= 1)
            {
                Color _bgColor = m_gradient.Evaluate(m_timeToGradient);
                Camera.main.backgroundColor = _bgColor;
                background.color = _bgColor;
                // At half a unit per second, a blend from 0 past 1 takes about 2 seconds, well
                // inside the 10-second interval.
                m_timeToGradient += Time.deltaTime * 0.5f;
            }
            else
            {
                m_timeToGradient = 0;
                // The last frame leaves the colour near the end colour, and the next blend starts
                // from it.
                changingBG = false;
            }
        }
    }

    private IEnumerator ChangeBackground()
    {
        while (true)
        {
            // Every 10 seconds a new blend is requested, and clearing setColor makes SetBG build a
            // gradient for the next colour pair.
            yield return new WaitForSeconds(10);
            changingBG = true;
            setColor = false;
        }
    }

    /// <summary>
    /// Builds a two-key gradient with c1 at time 0 and c2 at time 1, for both colour and alpha, so
    /// Evaluate(t) interpolates between them.
    /// </summary>
    private void SetGradientBackground(Color c1, Color c2)
    {
        m_gradientColorKey[0].color = c1;
        m_gradientColorKey[0].time = 0f;
        m_gradientColorKey[1].color = c2;
        m_gradientColorKey[1].time = 1f;
        m_gradientAlphaKey[0].alpha = c1.a;
        m_gradientAlphaKey[0].time = 0f;
        m_gradientAlphaKey[1].alpha = c2.a;
        m_gradientAlphaKey[1].time = 1f;
        m_gradient.SetKeys(m_gradientColorKey, m_gradientAlphaKey);
    }

    private void UpdateDistance() //更新距离
    {
        m_distanceMove += Time.deltaTime * distanceFactor;
        // Rounded to whole units, so 59.6 shows as 60.
        float trueDistance = Mathf.Round(m_distanceMove);
        UIManager.Instance.scoreTextInGame.text = trueDistance.ToString();

        if (MenuScript.isInfinite==false)
        {
            // The check uses the rounded distance. For example, level 3 with DistancePerLevel 20
            // completes at 60.
            if (trueDistance == level * DistancePerLevel)
            {
                print("调用");
                UIManager.Instance.GameComplete(trueDistance);
            }
        }
        
    }

    public void Over()
    {
        // Reports the same rounded distance shown during play.
        UIManager.Instance.Over(Mathf.Round(m_distanceMove));
    }
}
