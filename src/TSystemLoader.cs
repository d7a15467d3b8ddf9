/*
 * Spawns the system components prefab and the input manager prefab, keeping each across scene
 * loads, unless an object with the matching tag already exists. It then destroys its own object.
 */
using UnityEngine;

/// <summary>
/// O responsável por carregar o sistema.
/// </summary>
public class TSystemLoader : MonoBehaviour
{
    public GameObject SystemComponentsPrefab;
    public GameObject InputManagerPrefab;

    private void Awake()
    {
        if (GameObject.FindGameObjectWithTag("SystemComponents") == null)
        {
            DontDestroyOnLoad(Instantiate(SystemComponentsPrefab, Vector3.zero, Quaternion.identity));
        }

        if (GameObject.FindGameObjectWithTag("InputManager") == null)
        {
            DontDestroyOnLoad(Instantiate(InputManagerPrefab, Vector3.zero, Quaternion.identity));
        }

        Destroy(gameObject);
    }
}
