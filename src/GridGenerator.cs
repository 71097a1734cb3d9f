using UnityEngine;

/// <summary>
/// Empty component; attaching it to an object has no effect on the grid or tiles.
/// </summary>
public class GridGenerator : MonoBehaviour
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
