/*
 * Plays the attached Animation on start and, through the static Instance, lets other code replay
 * the highscore clip from the beginning, rewinding its time to zero first.
 */
using UnityEngine;

public class CurrentScoreTextController : MonoBehaviour
{
    public static CurrentScoreTextController Instance;
    private const string animationName = "HighscoreAnimation";
    private new Animation animation;

    private void Awake()
    {
        Instance = this;
        animation = GetComponent<Animation>();
    }
    // Start is called before the first frame update
    void Start()
    {
        animation.Play();
    }
    
    public void PlayAnimation()
    {
        animation[animationName].time = 0f;
        animation.Play();
    }
}
