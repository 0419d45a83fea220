/*
 * Controls one side of a two-player bubble contest. Each instance is linked to the other side's
 * instance through opponent, and it reads and writes that instance's private fields directly. Each
 * frame, Update first refreshes the character sprite. Then, while the game is not ended or paused
 * and TimerManager reports the timer running, it updates the gauge band and the speech bubbles,
 * applies band rates in HandleState, reads two keys, and decays the bubble and gauge. Once both
 * bubbles together exceed 24, a press also shrinks the opponent's bubble and gauge. A size of 24
 * pops the bubble. Staying in the High band for over 3 seconds drains the gauge and exhausts the
 * player.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class PlayerController_New : MonoBehaviour
{
    enum Player
    {
        Player1,
        Player2
    }

    /// <summary>
    /// Chooses the index (1 or 2) that is passed to UIManager's result panel when this side pops.
    /// </summary>
    [SerializeField] Player playerSide;

    [SerializeField] KeyCode player_KeyCode_1;
    [SerializeField] KeyCode player_KeyCode_2;

    /// <summary>
    /// Public so the opponent can read it. Presses clamp it to 0–40, and HandleGaugeValue pops the
    /// bubble once it reaches 24.
    /// </summary>
    [SerializeField] public float playerSize_Value;

    /// <summary>
    /// Band bounds are above 0 and below 33, 33 up to 67, and 67 to 100. Values above 100 are
    /// capped, and 0 or less matches no band.
    /// </summary>
    [SerializeField] float playerGauge_Value;
    [SerializeField] float playerGauge_PlusValue;
    /// <summary>
    /// The Exhausted state survives HandleGaugeValue because the drained gauge of 0 matches no
    /// band, and presses return before they can add to the gauge.
    /// </summary>
    [SerializeField] GaugeState playerGauge_State;

    /// <summary>
    /// HandleState overwrites this rate, bubbleDecayRate and gaugeDecayRate each frame according to
    /// the current state.
    /// </summary>
    [SerializeField] float playerBubbleIncreaseRate = 0.1f;
    [SerializeField] float bubbleDecayRate = -0.002f;
    [SerializeField] float gaugeDecayRate = -0.04f;
    [SerializeField] GameObject playerGauge_GameObject;
    [SerializeField] GameObject playerGaugeHandBar_GameObject;
    /// <summary>
    /// Each press lowers this by 0.5 and each opponent overfill press raises it by 0.3. Each frame
    /// it recovers by 0.02 below 3, or by 0.01 at 3 and above, at 60 fps. It is always clamped to
    /// 1–5.
    /// </summary>
    [SerializeField] float playerGaugeDecayModifier;

    [SerializeField] float playerGaugeIncreaseModifier;

    [SerializeField] PlayerController_New opponent;

    /// <summary>
    /// A copy of the opponent's size, refreshed in Start and on each running frame before input is
    /// read.
    /// </summary>
    [SerializeField] float opponentSizeValue;

    /// <summary>
    /// 0 before the first press, 1 after key 1 and −1 after key 2.
    /// </summary>
    [SerializeField] int playerNextButton;

    [SerializeField] bool isPop;
    /// <summary>
    /// Lets the giggle play once each time the bubble crosses 16. It is only cleared below 15, so
    /// small swings around 16 do not replay it.
    /// </summary>
    [SerializeField] bool hasGiggled;

    /// <summary>
    /// Low and High push this past the current time on every frame. Only Medium lets the time pass
    /// it, which turns isOnFeverMode on; half a duration later, 2.5 s by default, it turns off
    /// again.
    /// </summary>
    [SerializeField] float nextFeverModeZone;
    [SerializeField] float feverModeZoneDuration = 5f;
    [SerializeField] float nextExhaustModeZone;
    [SerializeField] float exhaustZoneDuration = 2.5f;

    /// <summary>
    /// Grows by deltaTime while the gauge is High and triggers exhaustion above 3. In Exhausted it
    /// drains at 1.5 per second at 60 fps. Low and Medium reset it to 0, and any positive value
    /// selects an exhausted sprite.
    /// </summary>
    [SerializeField] float playerExhaustion;

    [SerializeField] GameObject playerBubble_GameObject;

    [SerializeField] SpriteRenderer playerGauge_SprRndr;

    [SerializeField] bool isGameEnd = false;
    [SerializeField] bool isOnFeverMode = false;
    [SerializeField] bool isWinning = false;

    [SerializeField] GameObject exhaustedBubble;
    [SerializeField] GameObject winBubble;
    [SerializeField] GameObject loseBubble;
    [SerializeField] GameObject flexBubble;

    /// <summary>
    /// Passed unchanged to UIManager's Pop coroutine.
    /// </summary>
    [SerializeField] Sprite[] popSprite;
    [SerializeField] Transform popPos;
    [SerializeField] GameObject popObj;


    [Header("Character Sprites")]
    [SerializeField] private SpriteRenderer _characterRenderer;
    [SerializeField] private Sprite _normal;
    [SerializeField] private Sprite _normalExhausted;
    [SerializeField] private Sprite _winning;
    [SerializeField] private Sprite _winningExhausted;

    [SerializeField] private Sprite _losing;
    [SerializeField] private Sprite _losingExhausted;
    /// <summary>
    /// PlayPopAnimation reads entries 0, 1 and 2, so this list needs at least three sprites.
    /// </summary>
    [SerializeField] private List<Sprite> _popSpriteList;

    /// <summary>
    /// Non-null while the pop animation runs. HandlePlayerSprite makes no other sprite changes
    /// during that time.
    /// </summary>
    [SerializeField] private Coroutine _animationCoroutine;
    [SerializeField] private bool popAnimPlayed;
    [SerializeField] private Vector3 _normalPosition;
    [SerializeField] private Vector3 _winningPosition;
    [SerializeField] private Vector3 _losingPosition;

    [Header ("Audio")]
    [SerializeField] AudioSource _audioSource;
    [SerializeField] AudioClip _bubblePopSFX;
    [SerializeField] AudioClip _gaugeDrainSFX;
    [SerializeField] AudioClip _characterGiggleSFX;
    [SerializeField] AudioClip _characterSighSFX;

    /// <summary>
    /// Needs opponent to be assigned. It hides all four speech bubbles at the start.
    /// </summary>
    private void Start() 
    {
        opponentSizeValue = opponent.playerSize_Value;
        exhaustedBubble.SetActive(false);
        winBubble.SetActive(false);
        loseBubble.SetActive(false);
        flexBubble.SetActive(false);
    }

    private void Update() 
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            // Time.timeScale is global and survives a scene load, so it is reset to 1 before
            // reloading.
            Time.timeScale = 1;
            UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        }

        // Called before the running guard so that the pop animation can still start after the game
        // has ended.
        HandlePlayerSprite();

        if (isGameEnd == false && UIManager.Instance.isPaused == false)
        {
            if (TimerManager.Instance.timerRunning == false)
            {
                // While the timer is stopped, nothing moves: no gauge, input or decay.
                return;
            }
            
            // Runs before HandleState so that a band change takes effect in the same frame.
            HandleGaugeValue_Player();

            HandleState(playerGauge_State, playerGauge_SprRndr, playerGauge_GameObject);

            opponentSizeValue = opponent.playerSize_Value;

            // =============================
            //  PLAYER CONTROLS
            // =============================
            if (Input.GetKeyDown(player_KeyCode_1) || Input.GetKeyDown(player_KeyCode_2))
            {
                // Once either bubble has popped, key presses are ignored.
                if (isPop || opponent.isPop)
                {
                    return;
                }
                
                // Both rates start from the band rate set by HandleState: 0.12, 0.22, 0.3 or 0.6.
                float bubbleIncreaseRate = playerBubbleIncreaseRate;
                float opponentBubbleDecreaseRate = playerBubbleIncreaseRate;

                // Small bubbles get a 25% boost. For example, the Medium rate of 0.6 becomes 0.75.
                if (playerSize_Value < 10)
                {
                    bubbleIncreaseRate *= 1.25f;
                    opponentBubbleDecreaseRate *= 1.25f;
                }

                // Example: sizes 14 and 11 total 25. The opponent then loses 0.75 of size, loses
                // gaugeDecayRate×0.25 of gauge (0.0125 at a rate of 0.05) and gains 0.3 on its
                // decay modifier, while this player's own gain is halved. This happens before the
                // Exhausted check, so an exhausted player still pushes the opponent back.
                if (playerSize_Value + opponentSizeValue > 24f)
                {
                    opponent.playerSize_Value -= opponentBubbleDecreaseRate;
                    opponent.playerGauge_Value -= gaugeDecayRate * 0.25f;
                    opponent.playerGaugeDecayModifier += 0.3f;
                    bubbleIncreaseRate *= 0.5f;
                }
                
                if (playerGauge_State == GaugeState.Exhausted)
                {
                    return;
                }

                if (Input.GetKey(player_KeyCode_1))
                {
                    // Repeating key 1 earns the gauge bonus (PlusValue × 1–2). Switching keys or
                    // pressing first earns no bonus but doubles the size gain.
                    playerGauge_Value += playerNextButton == -1 || playerNextButton == 0 ? 0 : playerGauge_PlusValue * Random.Range(1f, 2f);
                    playerSize_Value += playerNextButton == -1 || playerNextButton == 0 ? bubbleIncreaseRate * 2 : bubbleIncreaseRate;
                    // The cap of 40 lies above the pop size of 24, which HandleGaugeValue checks
                    // on the next frame.
                    playerSize_Value = Mathf.Clamp(playerSize_Value, 0, 40f);
                    playerNextButton = 1;
                }
                else if (Input.GetKey(player_KeyCode_2))
                {
                    playerGauge_Value += playerNextButton == 1 || playerNextButton == 0 ? 0 : playerGauge_PlusValue * Random.Range(1f, 2f);
                    playerSize_Value += playerNextButton == 1 || playerNextButton == 0 ? bubbleIncreaseRate * 2 : bubbleIncreaseRate;
                    playerSize_Value = Mathf.Clamp(playerSize_Value, 0, 40f);
                    playerNextButton = -1;
                }

                playerBubble_GameObject.transform.localScale += new Vector3 (bubbleIncreaseRate, bubbleIncreaseRate, bubbleIncreaseRate);
                // The clamp at the end of Update raises this back to at least 1 in the same frame.
                playerGaugeDecayModifier -= 0.5f;
                playerGauge_Value += playerGauge_PlusValue;
            }

            // =====================================
            //  GAUGE MOVE VALUE FOR PLAYER 1 AND 2
            // =====================================
            var targetRotation = Quaternion.Euler(0,0, 205 - playerGauge_Value * 1.25f);
            playerGaugeHandBar_GameObject.transform.localRotation = Quaternion.Lerp(playerGaugeHandBar_GameObject.transform.localRotation, targetRotation, Time.deltaTime * 5);

            // =====================================
            //  BUBBLE SIZE DECREASE OVER TIME
            // =====================================
            playerSize_Value = playerSize_Value > 0 ? playerSize_Value - bubbleDecayRate * Time.deltaTime * 60 : 0f;
            // A size of 24 gives a scale of 7.2.
            playerBubble_GameObject.transform.localScale = new Vector3(playerSize_Value * 0.3f, playerSize_Value * 0.3f, playerSize_Value * 0.3f);

            // Recovery is faster below 3 and slower above it. The return only ends Update, since
            // nothing follows this check.
            if (playerGaugeDecayModifier < 3)
            {
                playerGaugeDecayModifier = Mathf.Clamp(playerGaugeDecayModifier += 0.02f * Time.deltaTime * 60, 1f, 5f);
                return;
            }
            else if (playerGaugeDecayModifier >= 3)
                playerGaugeDecayModifier = Mathf.Clamp(playerGaugeDecayModifier += 0.01f * Time.deltaTime * 60, 1f, 5f);

            
        }
        
    }

    // ========================================================================
    //  HANDLE STATES FOR PLAYERS GAUGE BAR
    // ========================================================================
    private void HandleGaugeValue_Player()
    {
        // Once the opponent has popped, this side switches to Lose and skips all bubble and gauge
        // logic on every later frame.
        if (opponent.playerGauge_State == GaugeState.Pop)
        {
            playerGauge_State = GaugeState.Lose;
            return;
        }
        
        if (playerSize_Value >= 24f)
        {
            // Sets isPop so that both sides ignore input and the opponent can detect the pop. Only
            // this side's isGameEnd is set.
            playerGauge_State = GaugeState.Pop;
            isPop = true;
            isGameEnd = true;
            StopAllCoroutines();
            _audioSource.PlayOneShot(_bubblePopSFX);
            Destroy(playerBubble_GameObject);

            if (playerSize_Value >= 24f)
            {
                StartCoroutine(UIManager.Instance.Pop(popPos, popSprite, popObj));
            }

            // Player1 passes 1 to ResultPanel and Player2 passes 2.
            if (playerSide == Player.Player1)
            {
                StartCoroutine(UIManager.Instance.ResultPanel(1));
            }
            else
            {
                StartCoroutine(UIManager.Instance.ResultPanel(2));
            }
        }
        else if (playerSize_Value >= 16f && playerSize_Value > opponent.playerSize_Value)
        {
            if (!hasGiggled)
            {
                hasGiggled = true;
                _audioSource.PlayOneShot(_characterGiggleSFX);
            }
            isWinning = true;
            exhaustedBubble.SetActive(false);
            winBubble.SetActive(false);
            loseBubble.SetActive(false);
            flexBubble.SetActive(true);
        }
        else if (playerSize_Value < 16f)
        {
            isWinning = false;
            
            if (playerSize_Value < 15f && hasGiggled)
            {
                hasGiggled = false;
            }
            exhaustedBubble.SetActive(false);
            winBubble.SetActive(false);
            loseBubble.SetActive(false);
            flexBubble.SetActive(false);
        }

        if (playerGauge_State != GaugeState.Pop)
        {
            // Low band. The gauge loses gaugeDecayRate × modifier per frame; at the Low rate of
            // 0.04 and a modifier of 1, that is 2.4 per second at 60 fps. Each higher band
            // multiplies the decay by 1.1 or 1.25.
            if (playerGauge_Value > 0 && playerGauge_Value < 33)
            {
                playerGauge_PlusValue = 1.5f;
                playerGauge_Value -= gaugeDecayRate * playerGaugeDecayModifier * Time.deltaTime * 60;
                playerGauge_State = GaugeState.Low;
            }
            else if (playerGauge_Value >= 33 && playerGauge_Value < 67)
            {
                playerGauge_PlusValue = 1.5f + Random.Range(0f, 1);
                playerGauge_Value -= gaugeDecayRate * 1.1f * playerGaugeDecayModifier * Time.deltaTime * 60;
                playerGauge_State = GaugeState.Medium;
            }
            else if (playerGauge_Value >= 67 && playerGauge_Value <= 100)
            {
                playerGauge_PlusValue = 1.5f + Random.Range(0f, 1.5f);
                playerGauge_Value -= gaugeDecayRate * 1.25f * playerGaugeDecayModifier * Time.deltaTime * 60;
                playerGauge_State = GaugeState.High;
            }
            else if (playerGauge_Value > 100)
            {
                // This cap branch only runs when no lower band matched, so on that frame the gauge
                // neither decays nor changes state.
                playerGauge_Value = 100;
            }
        }

    }

    /// <summary>
    /// Nothing here changes while the pop animation runs or after either side pops. The one
    /// exception is the pop animation itself: it starts once, on this character, when the opponent
    /// has popped.
    /// </summary>
    private void HandlePlayerSprite()
    {
        if (_animationCoroutine != null || isPop || opponent.isPop)
        {
            if (opponent.isPop == true && _animationCoroutine == null && !popAnimPlayed)
            {
                popAnimPlayed = true;
                _animationCoroutine = StartCoroutine(PlayPopAnimation());
            }
            return;
        }
        
        // A winning player uses the winning position. Otherwise the losing position applies when
        // the opponent is winning, and the normal position when not. Within each case, a positive
        // exhaustion value selects the exhausted sprite.
        if (!isWinning)
        {
            if (opponent.isWinning && playerExhaustion > 0)
            {
                _characterRenderer.sprite = _losingExhausted;
                playerBubble_GameObject.transform.position = _losingPosition;
            }
            else if (opponent.isWinning)
            {
                _characterRenderer.sprite = _losing;
                playerBubble_GameObject.transform.position = _losingPosition;
                
            }
            else if (playerExhaustion > 0)
            {
                _characterRenderer.sprite = _normalExhausted;
                playerBubble_GameObject.transform.position = _normalPosition;
            }
            else
            {
                _characterRenderer.sprite = _normal;
                playerBubble_GameObject.transform.position = _normalPosition;
            }
        }
        else
        {
            if (playerExhaustion > 0)
            {
                _characterRenderer.sprite = _winningExhausted;
                playerBubble_GameObject.transform.position = _winningPosition;
            }
            else
            {
                _characterRenderer.sprite = _winning;
                playerBubble_GameObject.transform.position = _winningPosition;
            }
        }
    }

    /// <summary>
    /// Shows three pop frames 0.2 s apart and leaves the last one showing. Clearing the handle does
    /// not let the sprite logic resume, because a pop has already been flagged.
    /// </summary>
    public IEnumerator PlayPopAnimation()
    {
        _characterRenderer.sprite = _popSpriteList[0];
        yield return new WaitForSeconds(0.2f);
        _characterRenderer.sprite = _popSpriteList[1];
        yield return new WaitForSeconds(0.2f);
        _characterRenderer.sprite = _popSpriteList[2];

        _animationCoroutine = null;
    }
    

    // ========================================================================
    //  HANDLE PLAYER STATES (LOW, MEDIUM, HIGH)
    // ========================================================================
    private void HandleState(GaugeState currentState, SpriteRenderer playerGauge_SprRndr, GameObject playerGauge_GameObject)
    {
        switch (currentState)
        {
            // Exhaustion drains from just over 3 to 0 in about 2 s at 60 fps. The sigh then plays
            // once, since the state leaves Exhausted in the same step.
            case GaugeState.Exhausted:
                playerBubbleIncreaseRate = 0.12f;
                playerExhaustion -= 0.025f * Time.deltaTime * 60;
                if (playerExhaustion <= 0)
                {
                    _audioSource.PlayOneShot(_characterSighSFX);
                    playerGauge_State = GaugeState.Low;
                }
                exhaustedBubble.SetActive(true);
                winBubble.SetActive(false);
                loseBubble.SetActive(false);
                flexBubble.SetActive(false);
                break;
            case GaugeState.Low:
                // Keeps both deadlines moving ahead, so fever mode cannot start while the gauge is
                // Low.
                nextFeverModeZone = Time.time + feverModeZoneDuration;
                nextExhaustModeZone = Time.time + exhaustZoneDuration;
                playerBubbleIncreaseRate = 0.3f;
                bubbleDecayRate = 0.008f;
                gaugeDecayRate = 0.04f;
                playerExhaustion = 0;
                exhaustedBubble.SetActive(false);
                break;
            case GaugeState.Medium:
                // Fever turns on once the Medium band has lasted past the deadline. It turns off
                // half a duration later, after which nothing turns it on again until Low or High
                // pushes the deadline forward.
                if (isOnFeverMode == false && Time.time > nextFeverModeZone)
                {
                    isOnFeverMode = true;
                }

                if (isOnFeverMode == true && Time.time > nextFeverModeZone + (feverModeZoneDuration * 0.5f))
                {
                    isOnFeverMode = false;
                }

                nextExhaustModeZone = Time.time + exhaustZoneDuration;
                playerBubbleIncreaseRate = 0.6f;
                bubbleDecayRate = 0.005f;
                gaugeDecayRate = 0.05f;
                playerExhaustion = 0;
                exhaustedBubble.SetActive(false);
                break;
            case GaugeState.High:
                // A gauge of 90 or more slows bubble growth to 0.22.
                if (playerGauge_Value >= 90)
                {
                    playerBubbleIncreaseRate = 0.22f;
                }
                else
                {
                    playerBubbleIncreaseRate = 0.3f;
                }

                // After more than 3 s of total High time, the gauge is set to 0, the drain clip
                // plays if there was anything left to drain, and the state becomes Exhausted.
                if (playerExhaustion > 3)
                {
                    bubbleDecayRate = 0.005f;
                    if (playerGauge_Value > 0)
                    {
                        playerGauge_Value = 0;

                        _audioSource.PlayOneShot(_gaugeDrainSFX);
                    }
                    gaugeDecayRate = 0.05f;
                    playerGauge_State = GaugeState.Exhausted;
                    currentState = GaugeState.Low;
                }
                else
                {
                    playerExhaustion += Time.deltaTime;
                }

                nextFeverModeZone = Time.time + feverModeZoneDuration;

                exhaustedBubble.SetActive(false);
                // A new shake starts on every High frame, so several shakes overlap.
                StartCoroutine(GaugeShakeCoroutine(playerGauge_SprRndr));
                break;
            // The popped side shows winBubble, and the side reading Lose shows loseBubble.
            case GaugeState.Pop:
                exhaustedBubble.SetActive(false);
                winBubble.SetActive(true);
                loseBubble.SetActive(false);
                flexBubble.SetActive(false);
                break;
            case GaugeState.Lose:
                exhaustedBubble.SetActive(false);
                winBubble.SetActive(false);
                loseBubble.SetActive(true);
                flexBubble.SetActive(false);
                break;
        }
    }
    
    // ==============================================================
    //  GAUGE SHAKE COROUTINE
    //  PARA SA GAUGE SA ITAAS NG ULO NG MGA KARAKTER                
    // ==============================================================
    private IEnumerator GaugeShakeCoroutine(SpriteRenderer playerGauge_SprRndr)
    {
        for (int i = 0; i < 2; i++)
        {
            // Each pass moves the sprite +0.015, then −0.03, then +0.015, returning it to where it
            // started. Two passes with 0.03 s waits take about 0.18 s.
            playerGauge_SprRndr.transform.localPosition += new Vector3(0.015f, 0, 0);
            yield return new WaitForSeconds(0.03f);

            playerGauge_SprRndr.transform.localPosition -= new Vector3(0.03f, 0, 0);
            yield return new WaitForSeconds(0.03f);

            playerGauge_SprRndr.transform.localPosition += new Vector3(0.015f, 0, 0);
            yield return new WaitForSeconds(0.03f);
        }
    }
}
