/*
 * Runs the main menu intro and its two-player start check. Awake hides every element, then
 * OnEnable builds a DOTween sequence that scales and fades them in one after another. Only when
 * that sequence completes are the ButtonSmasher components enabled, readyScene set and the looping
 * arrow and blow tweens started. Each frame, holding A/D (player 1) or Left/Right (player 2) swaps
 * that portrait to its ready sprite and pauses its blink coroutine. Once both are held after the
 * intro, a Spine transition plays and GameScene loads 1.5 seconds later.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Spine.Unity;

public class MainMenuManager : MonoBehaviour
{
    [SerializeField] RectTransform title;
    [SerializeField] RectTransform howToPlay;
    [SerializeField] RectTransform quitButton;
    [SerializeField] RectTransform start;
    [SerializeField] GameObject sceneTransition;
    
    /// <summary>
    /// Vertical offset added to howToPlay's anchored Y during the intro, so a negative value moves
    /// it down.
    /// </summary>
    [SerializeField] float target;
    /// <summary>
    /// Base length for every tween; individual steps add 0.25, 0.5 or 1 second to it.
    /// </summary>
    [SerializeField] float tweenDuration;

    /// <summary>
    /// CheckStartGame runs every frame while both players hold their keys, so this flag keeps the
    /// transition coroutine from being started more than once.
    /// </summary>
    private bool isSceneTransitioning = false;
    [SerializeField] Image fadePanel;
    /// <summary>
    /// Stays false until the intro sequence completes, so key presses during the intro can't start
    /// the game.
    /// </summary>
    private bool readyScene = false;

    [SerializeField] ButtonSmasher[] smashScritps;


    [Header("Player 1")]
    [SerializeField] bool readyPlayer1 = false; // Actual ready state
    [SerializeField] RectTransform transformPlayer1; // Parent transform
    [SerializeField] Image imagePlayer1; // To be used to check the sprites
    [SerializeField] Sprite imagePlayer1Ready; // pressed sprite
    [SerializeField] Sprite[] animationPlayer1; // blinking animation of default sprite, because the default sprite always change
    [SerializeField] RectTransform arrow;
    [SerializeField] RectTransform blowHere;

    [Header("Player 2")]
    [SerializeField] bool readyPlayer2 = false; // Actual ready state
    [SerializeField] RectTransform transformPlayer2; // Parent Transform
    [SerializeField] Image imagePlayer2; // Check sprites
    [SerializeField] Sprite imagePlayer2Ready; // preseed sprite
    [SerializeField] Sprite[] animationPlayer2; // blinkg aniamtion to change default sprite that always change

    [Header("Audio")]
    [SerializeField] AudioSource _audioSource;
    [SerializeField] AudioClip _gameStartSFX;
    [SerializeField] AudioClip _girlStartSFX;
    [SerializeField] AudioClip _boyStartSFX;

    /// <summary>
    /// Read through lambdas by the BlinkAnimation coroutines at each step, so changing them affects
    /// coroutines that are already running.
    /// </summary>
    private bool allowBlinkPlayer1 = true;
    private bool allowBlinkPlayer2 = true;

    /// <summary>
    /// Unity calls OnEnable after Awake, so the zero alpha and zero scale set there are in place
    /// before the intro tweens start.
    /// </summary>
    private void OnEnable()
    {
        ShowStartMenu();
    }

    private void Awake()
    {
        // ShowStartMenu later fades the CanvasGroup on start, howToPlay, quitButton, arrow and
        // blowHere without a null check, so each of those objects needs one.
        CanvasGroup howToPlayCanvasGroup = howToPlay.GetComponent<CanvasGroup>();
        CanvasGroup quitButtonCanvasGroup = quitButton.GetComponent<CanvasGroup>();
        CanvasGroup startCanvasGroup = start.GetComponent<CanvasGroup>();

        sceneTransition.SetActive(false);

        if(howToPlayCanvasGroup != null)
        {
            howToPlayCanvasGroup.alpha = 0;
        }
        
        if(startCanvasGroup != null)
        {
            startCanvasGroup.alpha = 0;
        }
        
        if(quitButtonCanvasGroup != null)
        {
            quitButtonCanvasGroup.alpha = 0;
        }    

        arrow.GetComponent<CanvasGroup>().alpha = 0;
        blowHere.GetComponent<CanvasGroup>().alpha = 0;

        if(fadePanel != null)
        {
            fadePanel.color = new Color(fadePanel.color.r, fadePanel.color.g, fadePanel.color.b, 0);
        }

        transformPlayer1.localScale = Vector3.zero;
        transformPlayer2.localScale = Vector3.zero;

        foreach (ButtonSmasher smashScript in smashScritps)
        {
            smashScript.enabled = false;
        }
    }

    private void Start()
    {
        // Passing a lambda instead of the bool lets each coroutine see later changes made by
        // PlayerInteractive.
        StartCoroutine(BlinkAnimation(imagePlayer1, animationPlayer1, () => allowBlinkPlayer1));
        StartCoroutine(BlinkAnimation(imagePlayer2, animationPlayer2, () => allowBlinkPlayer2));
    }

    private void Update()
    {
        // Ready flags are updated first so CheckStartGame acts on this frame's input.
        PlayerInteractive();
        CheckStartGame();
    }

    private void ShowStartMenu()
    {
        // Append waits for the previous step, while Join runs alongside the step just appended, so
        // each element moves and fades together before the next one starts.
        Sequence sequence = DOTween.Sequence();
        readyScene = false;
        title.localScale = Vector3.zero;
        quitButton.localScale = Vector3.zero;

        sequence.Append(title.DOScale(Vector3.one, tweenDuration));
        // Offsets are taken from the anchored position at the moment the sequence is built, so
        // start ends 25 units below where it sat.
        sequence.Append(start.DOAnchorPosY(start.anchoredPosition.y - 25 , tweenDuration + 0.5f));
        sequence.Join(start.GetComponent<CanvasGroup>().DOFade(1, tweenDuration + 0.5f));
        sequence.Append(transformPlayer1.DOScale(Vector3.one, tweenDuration));
        sequence.Join(transformPlayer2.DOScale(Vector3.one, tweenDuration));
        sequence.Append(howToPlay.DOAnchorPosY(howToPlay.anchoredPosition.y + target, tweenDuration));
        sequence.Join(howToPlay.GetComponent<CanvasGroup>().DOFade(1, tweenDuration));
        sequence.Append(quitButton.DOScale(Vector3.one, tweenDuration));
        sequence.Join(quitButton.GetComponent<CanvasGroup>().DOFade(1, tweenDuration));
        sequence.Append(arrow.DOAnchorPosY(arrow.anchoredPosition.y - 100, tweenDuration));
        sequence.Join(arrow.GetComponent<CanvasGroup>().DOFade(1, tweenDuration));
        sequence.Append(blowHere.DOScale(Vector3.one, tweenDuration));
        sequence.Join(blowHere.GetComponent<CanvasGroup>().DOFade(1, tweenDuration));

        // Runs once, after the last step (blowHere) finishes.
        sequence.OnComplete(() =>
        {
            readyScene = true;

            foreach (ButtonSmasher smashScript in smashScritps)
            {
                smashScript.enabled = true;
            }

            KeepBlowAnimating();
            KeepArrowAnimating();
        });
    }

    public void InitiateStartGameScene()
    {
        if (!isSceneTransitioning)
        {
            StartCoroutine(StartGameSceneCoroutine());
        }
    }

    private IEnumerator StartGameSceneCoroutine()
    {
        // PlayOneShot lets this clip overlap the player sounds that may still be playing.
        _audioSource.PlayOneShot(_gameStartSFX);

        isSceneTransitioning = true;
        sceneTransition.SetActive(true);

        SkeletonGraphic sceneSkeletonGraphic = sceneTransition.GetComponent<SkeletonGraphic>();
        // Track 0 with loop set to false, so the transition plays once.
        sceneSkeletonGraphic.AnimationState.SetAnimation(0, "start-transition", false);

        // Gives the transition animation time to play before the scene is replaced.
        yield return new WaitForSeconds(1.5f);

        SceneManager.LoadScene("GameScene");

        isSceneTransitioning = false;
    }

    private void PlayerInteractive()
    {
        // Player 1
        if ((Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.D)))
        {
            // GetKey is true on every frame the key is held, so this guard makes the sound and
            // sprite swap happen once per press.
            if (!readyPlayer1)
            {
                _audioSource.PlayOneShot(_girlStartSFX);    
                imagePlayer1.sprite = imagePlayer1Ready; // override the spirte when pressed
                readyPlayer1 = true;
                allowBlinkPlayer1 = false; // stop from blinking animation while ready
            }
        }
        else
        {
            // Runs on every frame with no key held; SetDefault only changes the sprite if it is
            // still the ready sprite.
            SetDefault(1, imagePlayer1.sprite); // Mengatur jika tidak di input kembali ke gambar awal (default sprite)
            readyPlayer1 = false;
            allowBlinkPlayer1 = true; // blink animation activated
        }

        // Player 2
        if ((Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.RightArrow)))
        {
            if (!readyPlayer2)
            {
                _audioSource.PlayOneShot(_boyStartSFX);
                imagePlayer2.sprite = imagePlayer2Ready; // override the spirte when pressed
                readyPlayer2 = true;
                allowBlinkPlayer2 = false; // stop from blinking animation while ready
            }
        }
        else
        {
            SetDefault(2, imagePlayer2.sprite);
            readyPlayer2 = false;
            allowBlinkPlayer2 = true;
        }
    }

    private void CheckStartGame()
    {
        // Waits for the intro to finish and ignores input while a transition is already running.
        if(isSceneTransitioning || !readyScene) return;
        if (readyPlayer1 && readyPlayer2)
        {
            InitiateStartGameScene();
        }
    }

    /// <summary>
    /// While blinking is not allowed, checks again every frame. Otherwise waits 4–6 seconds, shows
    /// frames 1 and 2 for 0.3 s each, then returns to frame 0. animationSprites needs at least
    /// three entries.
    /// </summary>
    private IEnumerator BlinkAnimation(Image playerImage, Sprite[] animationSprites, System.Func<bool> allowBlink)
    {
        while (true)
        {
            if (!allowBlink()) // Jika tidak diizinkan, lewati iterasi ini
            {
                yield return null;
                continue;
            }

            // Waktu acak sebelum animasi kedip
            float randomDelay = Random.Range(4f, 6f);
            yield return new WaitForSeconds(randomDelay);

            // Checked after each wait so a key press during a blink abandons it and doesn't
            // overwrite the ready sprite.
            if (!allowBlink()) continue;

            // Tahap 1
            playerImage.sprite = animationSprites[1];
            yield return new WaitForSeconds(0.3f);

            if (!allowBlink()) continue;

            // Tahap 2
            playerImage.sprite = animationSprites[2];
            yield return new WaitForSeconds(0.3f);

            if (!allowBlink()) continue;

            // Kembali ke gambar default
            playerImage.sprite = animationSprites[0];
        }
    }

    /// <summary>
    /// Comparing against the ready sprite keeps a blink frame that is currently shown from being
    /// reset every frame.
    /// </summary>
    private void SetDefault(int player, Sprite sprite)
    {
        if (player == 1 && sprite == imagePlayer1Ready)
        {
            imagePlayer1.sprite = animationPlayer1[0];
        }
        else if (player == 2 && sprite == imagePlayer2Ready)
        {
            imagePlayer2.sprite = animationPlayer2[0];
        }
    }

    public void Exit()
    {
        // Application.Quit has no effect when running in the Unity editor.
        Application.Quit();
    }

    private void KeepBlowAnimating()
    {
        // The intro leaves alpha at 1, so the first fade to 1 shows nothing; after that the hint
        // fades out and back in, each leg taking tweenDuration + 1 seconds, and repeats without
        // end.
        blowHere.GetComponent<CanvasGroup>().DOFade(1, tweenDuration + 1).OnComplete(() =>
        {
            blowHere.GetComponent<CanvasGroup>().DOFade(0, tweenDuration + 1).OnComplete(() =>
            {
                KeepBlowAnimating();
            });
        });
    }

    private void KeepArrowAnimating()
    {
        // Rises 75 units, then the second tween reads the new position and drops 75, so each cycle
        // returns to the start; with tweenDuration 0.5, each leg takes 0.75 s and a full bob takes
        // 1.5 s.
        arrow.DOAnchorPosY(arrow.anchoredPosition.y + 75, tweenDuration + 0.25f).OnComplete(() =>
        {
            arrow.DOAnchorPosY(arrow.anchoredPosition.y - 75, tweenDuration + 0.25f).OnComplete(() =>
            {
                KeepArrowAnimating();
            });
        });
    }
}
