/*
 * A grid tile whose number, indices 0 to 5 as One to Six, picks which of its obstacle objects are
 * shown, and whose type decides how that number changes each time the player leaves it. Start
 * shows the pattern and snaps the tile onto a 3-unit grid; OnPlayerLeave steps the number and
 * destroys the tile once it leaves the range.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Tile : MonoBehaviour
{
    public enum TileType
    {
        Grassy,
        Desert,
        Icy,
        Lava
    }

    public enum TileNumber
    {
        One, Two, Three, Four, Five, Six
    }

    public TileType type;
    public TileNumber currentNumber;
    /// <summary>
    /// Each row is the pattern for one number and each column one of the Obstacles entries, so the
    /// list needs at least nine objects.
    /// </summary>
    private int[,] _patterns = new int[,]
    {
        {0, 0, 0, 0, 1, 0, 0, 0, 0},
        {1, 0, 0, 0, 0, 0, 0, 0, 1},
        {1, 0, 0, 0, 1, 0, 0, 0, 1},
        {1, 0, 1, 0, 0, 0, 1, 0, 1},
        {1, 0, 1, 0, 1, 0, 1, 0, 1},
        {1, 0, 1, 1, 0, 1, 1, 0, 1}
    };

    [SerializeField] private List<GameObject> Obstacles;

    void Start()
    {
        UpdateObstacles();
        transform.position = new Vector3(Mathf.Round(transform.position.x / 3) * 3, Mathf.Round(transform.position.y / 3) * 3, 1);
    }


    private void ChangeNumber()
    {
        switch (type)
        {
            case TileType.Desert:
                currentNumber++;
                break;
            case TileType.Icy:
                currentNumber--;
                break;
            case TileType.Lava:
                // Lava mirrors the index as 5 minus it: Two (1) becomes Five (4), so it never
                // leaves the range.
                currentNumber = (TileNumber)(6 - ((int)currentNumber+1));
                break;
            default:
                break;
        }

        if (currentNumber > TileNumber.Six || currentNumber < TileNumber.One)
        {
            Destroy(gameObject);
        }
        else
        {
            UpdateObstacles();
        }

    }

    public void OnPlayerLeave()
    {
        ChangeNumber();
    }
    public bool IsAccessible()
    {
        return gameObject != null && currentNumber >= TileNumber.One && currentNumber <= TileNumber.Six;
    }

    private void UpdateObstacles()
    {
        for (int i = 0; i < 9; i++)
        {
            Obstacles[i].SetActive(_patterns[(int)currentNumber, i] == 1);

        }
    }

}
