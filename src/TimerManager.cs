using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TimerManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it is still null during other objects' Awake.
    /// </summary>
    public static TimerManager Instance;

    [Header("Timer Settings")]
    [SerializeField] float countdownTime = 60f; // Countdown start time in seconds

    [Header("UI Settings")]
    [SerializeField] Image tensPlaceImage; // Image for the tens digit
    [SerializeField] Image onesPlaceImage; // Image for the ones digit

    [Header("Number Sprites")]
    [SerializeField] Sprite[] numberSprites; // Array of sprites for numbers 0-9

    [SerializeField] PlayerController_New player1;
    [SerializeField] PlayerController_New player2;

    public float timer; // Current timer value
    public bool timerRunning = false; // Is the timer running?
    private Coroutine countdownCoroutine; // Reference to the running countdown coroutine

    private void Start()
    {
        if(Instance == null)
        {
            Instance = this;
        }
        else
        {
            // Removes only this component; the GameObject stays.
            Destroy(this);
        }

        // Ensure numberSprites array is properly set
        if (numberSprites.Length != 10)
        {
            Debug.LogError("NumberSprites array must contain exactly 10 sprites (0-9)!");
            return;
        }

        // Initialize timer
        timer = countdownTime;
        UpdateTimerUI();
    }

    /// <summary>
    /// After TimerPause this starts a fresh coroutine that resumes from the current timer value.
    /// </summary>
    public void TimerStart()
    {
        if (!timerRunning)
        {
            timerRunning = true;
            countdownCoroutine = StartCoroutine(StartCountdown());
        }
    }

    private IEnumerator StartCountdown()
    {
        // The display updates before each one-second wait, so the starting value shows for a full
        // second.
        while (timer > 0)
        {
            UpdateTimerUI();
            yield return new WaitForSeconds(1f);

            if (timerRunning) // Check if the timer is still running
            {
                timer -= 1f; // Decrement timer by 1 second
            }
        }

        // A tie in playerSize_Value goes to player 1.
        if (player1.playerSize_Value >= player2.playerSize_Value)
        {
            StartCoroutine(UIManager.Instance.ResultPanel(1));
        }
        else
        {
            StartCoroutine(UIManager.Instance.ResultPanel(2));
        }

        // Clamps to 0 so the display shows 00.
        timer = 0; // Ensure timer doesn't go negative
        UpdateTimerUI();
        timerRunning = false; // Stop timer after countdown ends
        Debug.Log("Time's up!");
    }

    private void UpdateTimerUI()
    {
        // Calculate tens and ones place
        int displayTimer = Mathf.CeilToInt(timer); // Round up to ensure it starts at 60
        // countdownTime must stay below 100 so the tens digit indexes 0 to 9.
        int tensDigit = displayTimer / 10;        // Tens place
        int onesDigit = displayTimer % 10;       // Ones place

        // Update the UI images
        tensPlaceImage.sprite = numberSprites[tensDigit];
        onesPlaceImage.sprite = numberSprites[onesDigit];
    }

    public void TimerPause()
    {
        if (timerRunning)
        {
            timerRunning = false;
            if (countdownCoroutine != null)
            {
                StopCoroutine(countdownCoroutine); // Stop the countdown coroutine
            }
        }
    }
}
