/*
 * Counts stars reported by PlayerMovement through the static Instance and, once the count reaches
 * the serialized amountOfStars, asks SceneChanger to load the next scene.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    public static LevelManager Instance;

    [SerializeField] private int amountOfStars;
    private int starsCollected = 0;
    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }

    public void CollectStar()
    {
        starsCollected++;
        if(starsCollected >= amountOfStars)
        {
            SceneChanger.Instance.ChangeScene();
        }
    }
    void Update()
    {
        
    }
}
