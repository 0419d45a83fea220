/*
 * Runs a two-player button-mashing contest from one component. Each frame it moves each player's
 * gauge, reads each player's two keys, grows or shrinks their bubbles and turns the gauge needles.
 * Update calls HandleState first and the two HandleGaugeValue methods after it, so a band state
 * written this frame is acted on only in the next frame. Repeating the same key adds a random
 * bonus to the gauge and a normal size gain. Switching keys, or pressing for the first time, adds
 * no bonus but doubles the size gain. The first gauge to reach 100 sets isGameEnd, after which
 * only the R restart key is read.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    // ==================================================
    //  DEFAULT
    // --------------------------------------------------

    [SerializeField] KeyCode player1_KeyCode_1;
    [SerializeField] KeyCode player1_KeyCode_2;
    [SerializeField] KeyCode player2_KeyCode_1;
    [SerializeField] KeyCode player2_KeyCode_2;

    /// <summary>
    /// Bubble size per player. Presses add to it, it is clamped to 0–3, and it decays every frame.
    /// The bubble's scale is set to 0.3 times this value, so the largest bubble has a scale of 0.9.
    /// </summary>
    [SerializeField] float player1Size_Value;
    [SerializeField] float player2Size_Value;

    /// <summary>
    /// Gauge level per player. HandleGaugeValue sorts it into bands: above 0 and below 33, 33 up to
    /// 85, 85 up to 100, and 100 or more. A value of 0 or less matches no band, so it neither
    /// decays nor changes state.
    /// </summary>
    [SerializeField] float player1Gauge_Value;
    [SerializeField] float player2Gauge_Value;
    /// <summary>
    /// Added to the gauge on every press, and re-rolled each frame by the gauge's current band.
    /// </summary>
    [SerializeField] float player1Gauge_PlusValue;
    [SerializeField] float player2Gauge_PlusValue;
    /// <summary>
    /// Written by HandleGaugeValue and read by HandleState on the following frame.
    /// </summary>
    [SerializeField] GaugeState player1Gauge_State;
    [SerializeField] GaugeState player2Gauge_State;

    // ==================================================
    //  GAUGE OBJECTS
    // --------------------------------------------------
    [SerializeField] GameObject player1Gauge_GameObject;
    [SerializeField] GameObject player2Gauge_GameObject;

    [SerializeField] GameObject player1GaugeHandBar_GameObject;
    [SerializeField] GameObject player2GaugeHandBar_GameObject;

    // ==================================================
    //  GAUGE DECAY VALUES
    // --------------------------------------------------
    [SerializeField] float gaugeDecayRate = 0.04f;
    /// <summary>
    /// Each press lowers this by 0.2, and it recovers by 0.01 per frame at 60 fps, clamped to 0–3.
    /// Fast mashing therefore slows or stops the gauge's decay.
    /// </summary>
    [SerializeField] float player1GaugeDecayModifier;
    [SerializeField] float player2GaugeDecayModifier;

    [SerializeField] float player1GaugeIncreaseModifier;
    [SerializeField] float player2GaugeIncreaseModifier;

    // ==================================================
    //  BUBBLE VALUES
    // --------------------------------------------------
    [SerializeField] float player1BubbleIncreaseRate = 0.1f;
    [SerializeField] float player2BubbleIncreaseRate = 0.1f;
    [SerializeField] float bubbleDecayRate = 0.002f;

    /// <summary>
    /// 0 before the first press, 1 after key 1 and -1 after key 2. It decides whether the next
    /// press earns the gauge bonus or the doubled size gain.
    /// </summary>
    [SerializeField] int player1NextButton;
    [SerializeField] int player2NextButton;

    // ==================================================
    //  BUBBLE OBJECTS
    // --------------------------------------------------
    [SerializeField] GameObject player1Bubble_GameObject;
    [SerializeField] GameObject player2Bubble_GameObject;

    [SerializeField] SpriteRenderer player1Gauge_SprRndr;
    [SerializeField] SpriteRenderer player2Gauge_SprRndr;

    /// <summary>
    /// Once true, every per-frame update in Update is skipped until the scene is reloaded.
    /// </summary>
    [SerializeField] bool isGameEnd = false;

    [Header ("Audio")]
    [SerializeField] AudioSource _audioSource;
    [SerializeField] AudioClip _bubblePop;

    private void Start() 
    {

    }

    private void Update() 
    {
        // This check sits outside the isGameEnd guard, so a restart still works after a bubble has
        // popped. It reloads the active scene by its build index.
        if (Input.GetKeyDown(KeyCode.R))
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        }

        if (isGameEnd == false)
        {

            // The states passed in here were set by HandleGaugeValue on the previous frame.
            HandleState(player1Gauge_State, player1Gauge_SprRndr, player1Gauge_GameObject);
            HandleState(player2Gauge_State, player2Gauge_SprRndr, player2Gauge_GameObject);

            HandleGaugeValue_Player1();
            HandleGaugeValue_Player2();

            // =============================
            //  PLAYER 1 CONTROLS
            // =============================
            if (Input.GetKeyDown(player1_KeyCode_1) || Input.GetKeyDown(player1_KeyCode_2))
            {
                // GetKeyDown only opens the block; GetKey then picks the key. If both keys are
                // held, key 1 wins.
                if (Input.GetKey(player1_KeyCode_1))
                {
                    player1Gauge_Value += player1NextButton == -1 || player1NextButton == 0 ? 0 : player1Gauge_PlusValue * Random.Range(2f, 3f);
                    player1Size_Value += player1NextButton == -1 || player1NextButton == 0 ? player2BubbleIncreaseRate * 2 : player2BubbleIncreaseRate;
                    // The size is clamped after the gain, so any overflow above 3 is discarded.
                    player1Size_Value = Mathf.Clamp(player1Size_Value, 0, 3);
                    player1NextButton = 1;

                }
                else if (Input.GetKey(player1_KeyCode_2))
                {
                    player1Gauge_Value += player1NextButton == 1 || player1NextButton == 0 ? 0 : player1Gauge_PlusValue * Random.Range(2f, 3f);
                    player1Size_Value += player1NextButton == 1 || player1NextButton == 0 ? player2BubbleIncreaseRate * 2 : player2BubbleIncreaseRate;
                    player1Size_Value = Mathf.Clamp(player1Size_Value, 0, 3);
                    player1NextButton = -1;
                }

                player1Bubble_GameObject.transform.localScale += new Vector3 (player1BubbleIncreaseRate, player1BubbleIncreaseRate, player1BubbleIncreaseRate);
                // The clamp further down runs in the same frame, so this modifier never stays
                // below 0.
                player1GaugeDecayModifier -= 0.2f;
                // The base gain is applied on every press, whichever key was used.
                player1Gauge_Value += player1Gauge_PlusValue;
            }

            // =============================
            //  PLAYER 2 CONTROLS
            // =============================
            if (Input.GetKeyDown(player2_KeyCode_1) || Input.GetKeyDown(player2_KeyCode_2))
            {
                if (Input.GetKey(player2_KeyCode_1))
                {
                    player2Gauge_Value += player2NextButton == -1 || player2NextButton == 0 ? 0 : player2Gauge_PlusValue * Random.Range(2f, 3f);
                    player2Size_Value += player2NextButton == -1 || player2NextButton == 0 ? player2BubbleIncreaseRate * 2 : player2BubbleIncreaseRate;
                    player2Size_Value = Mathf.Clamp(player2Size_Value, 0, 3);
                    player2NextButton = 1;

                }
                else if (Input.GetKey(player2_KeyCode_2))
                {
                    player2Gauge_Value += player2NextButton == 1 || player2NextButton == 0 ? 0 : player2Gauge_PlusValue * Random.Range(2f, 3f);
                    player2Size_Value += player2NextButton == 1 || player2NextButton == 0 ? player2BubbleIncreaseRate * 2 : player2BubbleIncreaseRate;
                    player2Size_Value = Mathf.Clamp(player2Size_Value, 0, 3);
                    player2NextButton = -1;
                }

                player2Bubble_GameObject.transform.localScale += new Vector3 (player2BubbleIncreaseRate, player2BubbleIncreaseRate, player2BubbleIncreaseRate);
                player2GaugeDecayModifier -= 0.2f;
                player2Gauge_Value += player2Gauge_PlusValue;
            }

            // =====================================
            //  GAUGE MOVE VALUE FOR PLAYER 1 AND 2
            // =====================================
            player1GaugeHandBar_GameObject.transform.localRotation = Quaternion.Euler(0,0, 185 - player1Gauge_Value);
            player2GaugeHandBar_GameObject.transform.localRotation = Quaternion.Euler(0,0, 185 - player2Gauge_Value);

            // =====================================
            //  BUBBLE SIZE DECREASE OVER TIME
            // =====================================
            player1Size_Value = player1Size_Value > 0 ? player1Size_Value - bubbleDecayRate * Time.deltaTime * 60 : 0f;
            player2Size_Value = player2Size_Value > 0 ? player2Size_Value - bubbleDecayRate * Time.deltaTime * 60 : 0f;

            // This overwrites the scale that the key press set above, so the size value alone
            // decides the visible bubble.
            player1Bubble_GameObject.transform.localScale = new Vector3(player1Size_Value * 0.3f, player1Size_Value * 0.3f, player1Size_Value * 0.3f);
            player2Bubble_GameObject.transform.localScale = new Vector3(player2Size_Value * 0.3f, player2Size_Value * 0.3f, player2Size_Value * 0.3f);

            // =====================================
            //  GAUGE DECAY MODIFIERS
            // =====================================
            player1GaugeDecayModifier = Mathf.Clamp(player1GaugeDecayModifier += 0.01f * Time.deltaTime * 60, 0f, 3f);
            player2GaugeDecayModifier = Mathf.Clamp(player2GaugeDecayModifier += 0.01f * Time.deltaTime * 60, 0f, 3f);

        }
    }

    // ========================================================================
    //  HANDLE STATES FOR PLAYERS GAUGE BAR
    // ========================================================================
    private void HandleGaugeValue_Player1()
    {
        // Low band. At modifier 1 and 60 fps, the gauge loses 0.04 per frame, about 2.4 per
        // second.
        if (player1Gauge_Value > 0 && player1Gauge_Value < 33)
        {
            player1Gauge_PlusValue = 2f;
            player1Gauge_Value -= gaugeDecayRate * player1GaugeDecayModifier * Time.deltaTime * 60;
            player1Gauge_State = GaugeState.Low;
        }
        else if (player1Gauge_Value >= 33 && player1Gauge_Value < 85)
        {
            // The float overload of Random.Range is used here, so PlusValue lies between 2 and 3.
            // Decay in this band is 1.2 times the Low rate.
            player1Gauge_PlusValue = 2f + Random.Range(0f, 1);
            player1Gauge_Value -= gaugeDecayRate * 1.2f * player1GaugeDecayModifier * Time.deltaTime * 60;
            player1Gauge_State = GaugeState.Medium;
        }
        else if (player1Gauge_Value >= 85 && player1Gauge_Value < 100)
        {
            // High band. PlusValue lies between 2 and 3.5, and decay is 1.5 times the Low rate.
            player1Gauge_PlusValue = 2f + Random.Range(0f, 1.5f);
            player1Gauge_Value -= gaugeDecayRate * 1.5f * player1GaugeDecayModifier * Time.deltaTime * 60;
            player1Gauge_State = GaugeState.High;
        }
        else if (player1Gauge_Value >= 100)
        {
            // A pop ends the game and stops every coroutine on this component, including any gauge
            // shakes. It then plays the pop clip and destroys this player's gauge and bubble.
            player1Gauge_State = GaugeState.Pop;
            isGameEnd = true;
            StopAllCoroutines();
            _audioSource.PlayOneShot(_bubblePop);
            Destroy(player1Gauge_GameObject);
            Destroy(player1Bubble_GameObject);
        }
    }

    /// <summary>
    /// Mirrors HandleGaugeValue_Player1 for the second player's fields. Both run in the same frame,
    /// so both players can pop in that frame.
    /// </summary>
    private void HandleGaugeValue_Player2()
    {
        if (player2Gauge_Value > 0 && player2Gauge_Value < 33)
        {
            player2Gauge_PlusValue = 2f;
            player2Gauge_Value -= gaugeDecayRate * player2GaugeDecayModifier * Time.deltaTime * 60;
            player2Gauge_State = GaugeState.Low;
        }
        else if (player2Gauge_Value >= 33 && player2Gauge_Value < 85)
        {
            player2Gauge_PlusValue = 2f + Random.Range(0f, 1);
            player2Gauge_Value -= gaugeDecayRate * 1.2f * player2GaugeDecayModifier * Time.deltaTime * 60;
            player2Gauge_State = GaugeState.Medium;
        }
        else if (player2Gauge_Value >= 85 && player2Gauge_Value < 100)
        {
            player2Gauge_PlusValue = 2f + Random.Range(0f, 1.5f);
            player2Gauge_Value -= gaugeDecayRate * 1.5f * player2GaugeDecayModifier * Time.deltaTime * 60;
            player2Gauge_State = GaugeState.High;
        }
        else if (player2Gauge_Value >= 100)
        {
            player2Gauge_State = GaugeState.Pop;
            isGameEnd = true;
            StopAllCoroutines();
            _audioSource.PlayOneShot(_bubblePop);
            Destroy(player2Gauge_GameObject);
            Destroy(player2Bubble_GameObject);
        }
    }

    // ========================================================================
    //  HANDLE PLAYER STATES (LOW, MEDIUM, HIGH)
    // ========================================================================
    private void HandleState(GaugeState currentState, SpriteRenderer playerGauge_SprRndr, GameObject playerGauge_GameObject)
    {
        // Only the High state has an effect. It starts a new shake coroutine on every frame that
        // the state stays High, so several shakes can run at once.
        switch (currentState)
        {
            case GaugeState.Low:
            case GaugeState.Medium:
                break;
            case GaugeState.High:
                StartCoroutine(GaugeShakeCoroutine(playerGauge_SprRndr));
                break;
            case GaugeState.Pop:
                break;
        }
    }
    
    // ==============================================================
    //  GAUGE SHAKE COROUTINE
    //  PARA SA GAUGE SA ITAAS NG ULO NG MGA KARAKTER                
    // ==============================================================
    private IEnumerator GaugeShakeCoroutine(SpriteRenderer playerGauge_SprRndr)
    {
        // Each pass moves the sprite +0.015, then −0.03, then +0.015, ending where it started. Two
        // passes with 0.03 s waits take about 0.18 s.
        for (int i = 0; i < 2; i++)
        {
            playerGauge_SprRndr.transform.localPosition += new Vector3(0.015f, 0, 0);
            yield return new WaitForSeconds(0.03f);

            playerGauge_SprRndr.transform.localPosition -= new Vector3(0.03f, 0, 0);
            yield return new WaitForSeconds(0.03f);

            playerGauge_SprRndr.transform.localPosition += new Vector3(0.015f, 0, 0);
            yield return new WaitForSeconds(0.03f);
        }
    }

}
