using UnityEngine;
using DragonBones;

/// <summary>
/// Measures elapsed time of "attack_1" at a chosen playback speed; left click restarts the
/// measurement.
/// </summary>
public class Test : MonoBehaviour
{
    private UnityArmatureComponent armatureComponent;
    public float time;
    private bool isUser;
    private AnimationState animationState;
  
    public float playTime = 1;
    // Use this for initialization
    void Start()
    {
        armatureComponent = GetComponent<UnityArmatureComponent>();
    }

    public void Update()
    {
        if (armatureComponent.animation.isPlaying)
        {
            if (animationState != null)
            {
                // Counts frame time while the animation plays, so the accuracy is one frame.
                time += Time.deltaTime;
            }
        }

        if (Input.GetMouseButtonDown(0))
        {
            time = 0;
            isUser = true;
            animationState = armatureComponent.animation.Play("attack_1");
            // A playTime of 2 plays twice as fast, halving the measured time.
            animationState.timeScale = playTime;
        }
       

    }
}
