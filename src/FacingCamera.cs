using UnityEngine;

namespace TORVEVIK.UnityToolkit
{
    public class FacingCamera : MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            transform.rotation = Camera.main.transform.rotation;
        }
    }
}
