using UnityEngine;

public class ObstacleScript : MonoBehaviour
{
    // Its own speed, not speedMove, which is 0 while the player is in the air.
    public float speed = 6f;
    // Past this x the obstacle has passed the player.
    public float endX = -3f;

    private Vector3 startPos;


	void Awake () {
        startPos = transform.position;
    }

    // Update is called once per frame
    void Update () {
        transform.position += new Vector3(-speed * Time.deltaTime, 0, 0);

        // A passed obstacle goes back to its start and waits inactive, and GameController draws
        // the next one from the level's band.
        if (transform.position.x < endX)
        {
            transform.position = startPos;
            gameObject.SetActive(false);
            GameController.Instance.SpawnObstacle = true;
        }
    }

}
