using UnityEngine;

public class RoomTexture : MonoBehaviour
{

    /// <summary>
    /// Public so Unity serializes it and the Inspector can set it.
    /// </summary>
    public int texture;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
