/*
 * Runs a 3-2-1-Go countdown that pauses the match timer and keeps the listed player controllers
 * disabled until it ends. Update starts it once the how-to-play panel closes, and the L key
 * restarts it. A DOTween sequence animates the panel while a coroutine plays timed sounds on its
 * own clock. When the sequence completes, it re-enables the controllers and resumes the timer.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CountDownManager : MonoBehaviour
{
    public static CountDownManager Instance;
    [SerializeField] float tweenDuration;
    [SerializeField] GameObject countDownPanel;
    [SerializeField] TextMeshProUGUI countDownText;
    [SerializeField] PlayerController_New[] controller;
    [SerializeField] AudioSource _audioSource;
    [SerializeField] AudioClip _countSFX;
    [SerializeField] AudioClip _lastCountSFX;

    public bool isCountDown;
    public bool startCountDown;
    private static bool readyGame;

    private void Start()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }

        startCountDown = false;

        // Controllers stay off until the countdown's OnComplete enables them, so players cannot
        // move beforehand.
        foreach(PlayerController_New pc in controller)
        {
            pc.enabled = false;
        }
    }

    private void Update()
    {
        // The startCountDown flag makes this fire only once, on the first frame the how-to-play
        // panel is inactive.
        if (!UIManager.Instance.howToPlayPanel.activeSelf && !startCountDown)
        {
            StartCountDown();
            startCountDown = true;
        }

        if (Input.GetKeyDown(KeyCode.L))
        {
            // Stops the previous audio coroutine so its sounds don't overlap the restarted
            // countdown.
            StopAllCoroutines();
            StartCountDown();
        }
    }

    public void StartCountDown()
    {
        TimerManager.Instance.TimerPause();
        Sequence sequence = DOTween.Sequence();
        countDownPanel.SetActive(true);
        RectTransform countDownRect = countDownPanel.GetComponent<RectTransform>();
        isCountDown = true;
        readyGame = false;
        countDownRect.localScale = Vector3.zero;
        StartCoroutine(PlayCountDownAudio());

        // Each label gets one grow-then-shrink pair lasting 2 × tweenDuration; with tweenDuration
        // 0.5, each number lasts 1 s.
        sequence.AppendCallback(() => countDownText.text = "3");
        sequence.Append(countDownRect.DOScale(Vector3.one, tweenDuration));
        sequence.Append(countDownRect.DOScale(Vector3.zero, tweenDuration));

        sequence.AppendCallback(() => countDownText.text = "2");
        sequence.Append(countDownRect.DOScale(Vector3.one, tweenDuration));
        sequence.Append(countDownRect.DOScale(Vector3.zero, tweenDuration));

        sequence.AppendCallback(() => countDownText.text = "1");
        sequence.Append(countDownRect.DOScale(Vector3.one, tweenDuration));
        sequence.Append(countDownRect.DOScale(Vector3.zero, tweenDuration));

        sequence.AppendCallback(() => countDownText.text = "Go!!!");
        sequence.Append(countDownRect.DOScale(Vector3.one, tweenDuration));
        sequence.Append(countDownRect.DOScale(Vector3.zero, tweenDuration));

        sequence.OnComplete(() =>
        {
            isCountDown = false;
            readyGame = true;

            foreach (PlayerController_New pc in controller)
            {
                pc.enabled = true;
            }

            countDownPanel.SetActive(false);
            TimerManager.Instance.TimerStart();
        });
    }

    private IEnumerator PlayCountDownAudio()
    {
        // Each sound waits slightly longer than one 2 × tweenDuration step. With tweenDuration 0.5
        // the gap is 1.075 s, so the last sound plays at 3.225 s while "Go!!!" appears at 3 s.
        float audioDelay = tweenDuration * 2.15f;

        // Play countdown sound
        _audioSource.PlayOneShot(_countSFX);
        yield return new WaitForSeconds(audioDelay);

        _audioSource.PlayOneShot(_countSFX);
        yield return new WaitForSeconds(audioDelay);

        _audioSource.PlayOneShot(_countSFX);
        yield return new WaitForSeconds(audioDelay);

        _audioSource.PlayOneShot(_lastCountSFX);
    }
}
