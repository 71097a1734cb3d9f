/*
 * Moves the player one grid unit per keypress with a timed glide, but only onto a tile that a
 * raycast finds and that reports itself accessible, with no obstacle in the way. Update starts the
 * MovePlayer coroutine, which sets isMoving so no new move starts until the glide ends. After each
 * arrival OnMoveMade fires, and leaving a tile tells that tile to change its number, adds to
 * treeCounter and raises the sea level marker. Touching a star trigger reports it to LevelManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerMovement : MonoBehaviour
{
    [SerializeField] private float timetoMove = 0.1f;

    [SerializeField] private bool isMoving;
    [SerializeField] private Vector3 origPos;
    [SerializeField] private Vector3 targetPos;
    [SerializeField] private Tile currentTile;
    [SerializeField] private float seaLevelIncreement = 5f;
    [SerializeField] private Image seaLevelMarker;
    [SerializeField] private float treeCounter;

    private LayerMask tiles;
    private LayerMask obstacles;

    private Tile lastTile;
    private Tile secondLastTile;

    public delegate void MoveMadeAction();
    public event MoveMadeAction OnMoveMade;

    public void Update()
    {
        if (!isMoving)
        {
            if (Input.GetKeyDown(KeyCode.W))
            {
                StartCoroutine(MovePlayer(Vector3.up));
            }
            else if (Input.GetKeyDown(KeyCode.A))
            {
                StartCoroutine(MovePlayer(Vector3.left));
            }
            else if (Input.GetKeyDown(KeyCode.S))
            {
                StartCoroutine(MovePlayer(Vector3.down));

            }
            else if (Input.GetKeyDown(KeyCode.D))
            {
                StartCoroutine(MovePlayer(Vector3.right));

            }
        }
    }
    private void Awake()
    {
        obstacles = LayerMask.GetMask("obstacle");
        tiles = LayerMask.GetMask("tile");
    }

    private IEnumerator MovePlayer(Vector3 direction)
    {
        // The rays start 0.6 units ahead and reach 0.8 units, so they test the span from 0.6 to
        // 1.4 units ahead, around the point one step away.
        Vector3 rayStartPosition = transform.position + direction * 0.6f;

        RaycastHit2D obsHit = Physics2D.Raycast(rayStartPosition, direction, 0.8f, obstacles);
        RaycastHit2D tileHit = Physics2D.Raycast(rayStartPosition, direction, 0.8f, tiles);

        // An obstacle blocks the move even when a tile is found behind it.
        if (obsHit.collider == null)
        {
            if (tileHit.collider != null)
            {
                Debug.Log(tileHit.collider.name + "the  raycast found the tile we about to moveee tooo");
                Tile targetTile = tileHit.collider.GetComponent<Tile>();
                if (targetTile != null && targetTile.IsAccessible())
                {
                    secondLastTile = lastTile;
                    lastTile = targetTile;
                    isMoving = true;
                    float timeElapsed = 0;
                    origPos = transform.position;
                    targetPos = origPos + direction;

                    // Time.deltaTime is scaled, so while SceneChanger.PauseGame holds timeScale at
                    // 0 the glide stalls and isMoving stays true. With timetoMove 0.1, after 0.05
                    // s the player is halfway.
                    while (timeElapsed < timetoMove)
                    {
                        transform.position = Vector3.Lerp(origPos, targetPos, timeElapsed / timetoMove);
                        timeElapsed += Time.deltaTime;
                        yield return null;
                    }

                    // The loop exits before the fraction reaches 1, so the position is snapped to
                    // the exact target.
                    transform.position = targetPos;
                    isMoving = false;
                    OnMoveMade?.Invoke();

                    // currentTile is dereferenced here, so it must hold a tile before the first
                    // move onto a different one; Tile.OnPlayerLeave may change that tile's number
                    // or destroy it.
                    if (targetTile != currentTile)
                    {
                        currentTile.OnPlayerLeave();
                        treeCounter++;
                        seaLevelMarker.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, seaLevelIncreement);
                        Debug.Log("yesss it workkssss!!!");
                    }

                    currentTile = targetTile;
                    yield break;
                }
            }
        }

        if (obsHit.collider != null)
        {
            Debug.Log(" Watch out , an obstacle  has been detected, cannot move in this direction.");
        }
        else
        {
            Debug.Log("The tile is not there so , we cannot move there");

        }
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Star"))
        {
            LevelManager.Instance.CollectStar();
            Destroy(other.gameObject);
        }
    }
}
