/*
 * Drives the match UI: a how-to-play screen that closes once both players hold their movement
 * keys, a pause toggle that freezes time and enables a blur volume, a winner result panel, and a
 * fade back to the main menu. Start sets the static Instance that other scripts use to reach it.
 * Pause, PauseGame and UnPauseGame share the isPaused flag and Time.timeScale. Pausing sets
 * timeScale to 0, so tweens that must play while paused use SetUpdate(true). Pausing is refused
 * while CountDownManager is counting down, and resuming starts that countdown.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public static UIManager Instance;

    [SerializeField] private GameObject pauseButton;
    
    [SerializeField] public GameObject howToPlayPanel;
    /// <summary>
    /// Pause button scale captured in Start, restored when the pause panel closes after being
    /// shrunk to zero.
    /// </summary>
    Vector3 originalScale;
    [SerializeField] private GameObject pausePanel;

    [SerializeField] private GameObject resultPanel;
    [SerializeField] private Image resultImage;
    [SerializeField] private Camera postCamera;
    [SerializeField] private RectTransform pausePanelTween;
    [SerializeField] private RectTransform resultPanelTween;
    [SerializeField] private Image fadePanel;

    /// <summary>
    /// Guards PauseGame and UnPauseGame, so a repeated call does not change timeScale or the blur
    /// again.
    /// </summary>
    public bool isPaused;
    private Volume blur;
    /// <summary>
    /// Each ready flag is true only while that player holds a movement key, and is reset on release
    /// by PlayerInteractive.
    /// </summary>
    [SerializeField] private bool readyPlayer1;
    [SerializeField] private bool readyPlayer2;

    [SerializeField] Sprite player1WinSprite;
    [SerializeField] Sprite player2WinSprite;

    float timer;

    bool isHoldTransitionTriggered = false;
    [SerializeField] GameObject timerObj;
    [SerializeField] GameObject buttonsObj;
    [SerializeField] GameObject[] guageObj;

    [Header("Transition")]
    [SerializeField] GameObject transition;
    SkeletonGraphic uiTransition;

    [Header("Audio")]
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private AudioClip _girlStartSFX;
    [SerializeField] private AudioClip _boyStartSFX;
    [SerializeField] private AudioClip resultSFX;

    void Start()
    {
        if(Instance == null)
        {
            Instance = this;
        }
        else 
        {
            Destroy(this);
        }
        
        if(fadePanel != null)
        {
            // Alpha starts at 0 so StartMenuSceneCoroutine can fade the panel from clear to
            // opaque.
            fadePanel.color = new Color(fadePanel.color.r, fadePanel.color.g, fadePanel.color.b, 0);
        }

        // The blur Volume on the post camera is enabled only while paused.
        blur = postCamera.GetComponent<Volume>();

        pauseButton.GetComponent<Button>().onClick.AddListener(() => 
        {
            Pause();
        });

        originalScale = pauseButton.transform.localScale;

        transition.SetActive(true);
        uiTransition = transition.GetComponent<SkeletonGraphic>();
        uiTransition.AnimationState.SetAnimation(0, "End-transition", false);
        
        howToPlayPanel.SetActive(true);
        transition.SetActive(true);
    }

    void Update()
    {
        if(howToPlayPanel.activeSelf)
            PlayerInteractive();
        
        if(readyPlayer1 && readyPlayer2)
            howToPlayPanel.SetActive(false);

        StartCoroutine(DisableTransitionAfterAnimation());
    }

    public void GoMainMenu()
    {
        // WaitForSeconds and the default DOFade both run on scaled time, so at timeScale 0 the
        // menu coroutine would never reach LoadScene.
        Time.timeScale = 1;
        InitiateMenuScene();
    }

    public void InitiateMenuScene()
    {
        StartCoroutine(StartMenuSceneCoroutine());
    }

    private IEnumerator StartMenuSceneCoroutine()
    {
        fadePanel.DOFade(1, 1.0f);
        yield return new WaitForSeconds(1.0f);

        SceneManager.LoadScene("MainMenu");
    }

    public void Pause()
    {
        // Pausing is ignored during the countdown, including unpausing while one runs.
        if(CountDownManager.Instance.isCountDown)
            return;

        if(!isPaused)
        {
            PauseGame();

            pausePanel.SetActive(true);
            buttonsObj.SetActive(false);
            timerObj.SetActive(false);

            foreach(GameObject obj in guageObj)
            {
                obj.SetActive(false);
            }

            pausePanelTween.localScale = Vector3.zero;
            // SetUpdate(true) runs the tween on unscaled time, because PauseGame has just set
            // timeScale to 0.
            pausePanelTween.DOScale(Vector3.one, 0.5f).SetUpdate(true);
            pauseButton.GetComponent<RectTransform>().DOScale(Vector3.zero, 0.2f).SetUpdate(true);
        }
        else if(isPaused)
        {
            // UnPauseGame runs first, so timeScale is back to 1 and the closing tween below can
            // advance on scaled time.
            UnPauseGame();

            CountDownManager.Instance.StartCountDown();
            buttonsObj.SetActive(true);
            timerObj.SetActive(true);

            foreach(GameObject obj in guageObj)
            {
                obj.SetActive(true);
            }

            pausePanelTween.DOScale(Vector3.zero, 0.5f).OnComplete(() =>
            {
                pausePanel.SetActive(false);
                pauseButton.GetComponent<RectTransform>().DOScale(originalScale, 0.2f);
            });
        }
    }

    public void UnPauseGame()
    {
        if(isPaused)
        {
            Time.timeScale = 1;
            isPaused = false;
            blur.enabled = false;
        }
    }
    
    public void PauseGame()
    {
        if(!isPaused)
        {
            Time.timeScale = 0;
            isPaused = true;
            blur.enabled = true;

            
        }
    }

    public IEnumerator ResultPanel(int index)
    {
        yield return new WaitForSeconds(2f);
        // Invoke uses scaled time, so the pause begins 0.2 s after the 2 s wait and the panel
        // tween starts before it.
        Invoke("PauseGame", 0.2f);
        // The panel starts at ten times its size and shrinks to 1 over 0.5 s on unscaled time, so
        // it finishes after the pause.
        resultPanelTween.localScale = new Vector3(10, 10, 10);
        buttonsObj.SetActive(false);
        timerObj.SetActive(false);
        BGMManager.Instance.StopBGM();
        foreach(GameObject obj in guageObj)
        {
            if(obj != null)
                obj.SetActive(false);
        }
        // An index other than 1 or 2 leaves the previous sprite on resultImage.
        if(index == 1)
        {
            resultImage.sprite = player1WinSprite;
        }
        if(index == 2)
        {
            resultImage.sprite = player2WinSprite;
        }
        resultPanel.SetActive(true);
        resultPanelTween.DOScale(Vector3.one, 0.5f).SetUpdate(true);
        _audioSource.PlayOneShot(resultSFX);
    }

    private void PlayerInteractive()
    {
        // The start sound plays once per press, on the frame a key goes down. Holding the key
        // keeps the flag true, and releasing it resets the flag. Example: player 1 holds A and
        // player 2 then presses Left. The panel closes only in a frame where both keys are held.
        if(Input.GetKey(KeyCode.A) ||Input.GetKey(KeyCode.D))
        {
            if(!readyPlayer1)
            {
                _audioSource.PlayOneShot(_girlStartSFX);
                readyPlayer1 = true;
            }
        }
        else
        {
            readyPlayer1 = false;
        }

        if(Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.RightArrow))
        {
            if(!readyPlayer2)
            {
                _audioSource.PlayOneShot(_boyStartSFX);
                readyPlayer2 = true;
            }
        }
        else
        {
            readyPlayer2 = false;
        }
    }

    private IEnumerator DisableTransitionAfterAnimation()
    {
        // Waits 0.2 s less than the clip length, so a 1.0 s "End-transition" hides the object
        // after 0.8 s.
        float time = uiTransition.Skeleton.Data.FindAnimation("End-transition").Duration;

        // Wait for the specified duration
        yield return new WaitForSeconds(time - 0.2f);

        transition.SetActive(false);
    }

    public IEnumerator Pop(Transform pos, Sprite[] pop, GameObject obj)
    {
        int index = 0;
        obj.SetActive(true);
        obj.transform.position = pos.position;
        // Each sprite shows for 0.2 s, so three sprites take 0.6 s. An empty array clears the
        // sprite at once. obj is left active afterwards.
        while(index < pop.Length)
        {
            obj.GetComponent<SpriteRenderer>().sprite = pop[index];
            index++;
            yield return new WaitForSeconds(0.2f);
        }
        obj.GetComponent<SpriteRenderer>().sprite = null;
    }
}

public enum GaugeState
{
    Low,
    Medium,
    High,
    Pop,
    Exhausted,
    Lose
}
