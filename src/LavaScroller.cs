/*
 * Scrolls parallax elements horizontally with the camera and recycles ones left behind. Each frame
 * the camera's x movement since the last frame is scaled by each group's speed and added to its
 * elements; with speed 0.5, a 2 unit camera move shifts elements 1 unit. An element more than
 * trailingRange behind the camera first jumps ahead by the group's offset.
 */
using UnityEngine;

public class LavaScroller : MonoBehaviour
{
    #region Variables
    [SerializeField]
    private ParallaxGroup[] parallaxGroups;
    private Transform playerTransform;
    private Transform camTransform;
    private Vector2 previousCameraPosition;
    #endregion

    #region Unity Methods
    void Start()
    {
        camTransform = Camera.main.transform;
        previousCameraPosition = camTransform.position;

        FindObjectOfType<LevelManager>().SpawnHandler += (Transform t) => playerTransform = t;
    }
    void Update()
    {
        // While skipped, previousCameraPosition is not updated, so the first frame after resuming
        // applies all the camera movement made in the meantime.
        if (playerTransform == null || GameManager.Singleton.InCoinRoom)
            return;
        Vector2 deltaCameraPosition = (Vector2)camTransform.position - previousCameraPosition;
        deltaCameraPosition.Set(deltaCameraPosition.x, 0);

        for (int groupIndex = 0; groupIndex < parallaxGroups.Length; groupIndex++)
        {
            for (int elementIndex = 0; elementIndex < parallaxGroups[groupIndex].elements.Length; elementIndex++)
            {
                if (camTransform.position.x - parallaxGroups[groupIndex].elements[elementIndex].position.x > parallaxGroups[groupIndex].trailingRange)
                {
                    parallaxGroups[groupIndex].elements[elementIndex].position += Vector3.right * parallaxGroups[groupIndex].offset;
                }
                Vector2 currentPositon = parallaxGroups[groupIndex].elements[elementIndex].position;
                parallaxGroups[groupIndex].elements[elementIndex].position = currentPositon + deltaCameraPosition * parallaxGroups[groupIndex].speed;
            }
        }
        previousCameraPosition = camTransform.position;
    }
    #endregion

} 
