/*
 * Passes Rotator input on as game events only while that Rotator is the active input, and raises
 * shots only when canShot is set. Input is cut off when a level ends. A reset from the buttons or
 * the R key restores it, clears the rotation and shot subscribers and then announces the reset.
 */
using UnityEngine;

public class InputManager : Singleton<InputManager>
{
    [Header("References")]
    [SerializeField] private Rotator rotator;

    [Header("Settings")]
    [SerializeField] private InputHandler activeInput;
    [SerializeField] private bool canShot;

    public event System.Action<float> EventOnRotation;
    public event System.Action EventOnShot;
    public event System.Action EventOnResetGame;
    public event System.Action EventOnContinueGame;

    protected override void Awake()
    {
        base.Awake();

        GameManager.Instance.EventOnLevelFailed += DisableInput;
        GameManager.Instance.EventOnLevelPassed += DisableInput;
    }

    private void DisableInput()
    {
        // With no active input, both Rotator handlers in Start ignore drags and taps.
        activeInput = null;
    }

    private void Start()
    {
        rotator.EventOnRotation += v =>
        {
            if (activeInput == rotator)
                EventOnRotation?.Invoke(v);
        };

        rotator.EventOnTap += () =>
        {
            if (activeInput == rotator && canShot)
                EventOnShot?.Invoke();
        };
    }

    public void ContinueButtonHandler()
    {
        ResetGame();
        EventOnContinueGame?.Invoke();
    }

    public void ResetButtonHandler()
    {
        ResetGame();
    }

    private void ResetGame()
    {
        activeInput = rotator;

        // These are cleared before the reset event because that event rebuilds the level, and the
        // new humans subscribe in Awake during instantiation; clearing afterwards would drop them.
        EventOnRotation = null;
        EventOnShot = null;

        EventOnResetGame?.Invoke();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
            ResetGame();
    }
}
