using UnityEngine;
using UnityEngine.SceneManagement;
/// <summary>
/// Empty component; scene changes are done by SceneChanger instead.
/// </summary>
public class LevelSwitcher : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
