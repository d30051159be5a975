/*
 * Shows the end-of-level panel. A failure shows it at once with the reset button. A pass starts a
 * countdown and shows it with the continue button after showDelay seconds. Any game reset hides
 * the panel again.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinalMenu : MonoBehaviour
{
    [Header("Strings")]
    [SerializeField] private string levelCompletedStr = "LEVEL COMPLETED!";
    [SerializeField] private string levelFailedStr = "TRY AGAIN!";

    [Header("Settigns")]
    [SerializeField] private float showDelay = 1.5f;

    [Header("References")]
    [SerializeField] private Text levelResultTxt;
    [SerializeField] private GameObject content;
    [SerializeField] private new Animation animation;

    [Header("Buttons")]
    [SerializeField] private GameObject continueBtn;
    [SerializeField] private GameObject resetBtn;

    /// <summary>
    /// Counts down only while positive; a pass sets it to showDelay, e.g. 1.5 seconds, about 90
    /// frames at 60 fps.
    /// </summary>
    private float showTimer;

    private void Awake()
    {
        GameManager.Instance.EventOnLevelPassed += () => showTimer = showDelay;
        GameManager.Instance.EventOnLevelFailed += () => Show(false);

        InputManager.Instance.EventOnResetGame += () => content.SetActive(false);
    }

    private void Show(bool isLevelCompleted)
    {
        content.SetActive(true);
        animation.Play();

        // Exactly one of the two buttons is visible, matching the result.
        levelResultTxt.text = isLevelCompleted ? levelCompletedStr : levelFailedStr;
        continueBtn.SetActive(isLevelCompleted);
        resetBtn.SetActive(!isLevelCompleted);
    }

    void Update()
    {
        if(showTimer > 0)
        {
            showTimer -= Time.deltaTime;
            // Show runs once, on the frame the timer crosses zero, because after that the timer
            // stays at or below zero.
            if(showTimer <= 0)
            {
                Show(true);
            }
        }
    }
}
