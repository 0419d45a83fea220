/*
 * Turns a bound keyboard key into visual and audio feedback on a UI button. Each frame Update
 * polls the key. When the key goes down it swaps to the pressed sprite, drops the label 12 units
 * and optionally plays a sound, and when the key is released it reverses the sprite and label
 * shift. While the key is held, a coroutine that scales the image down is restarted every frame,
 * so the shrink lasts until the smash duration has passed after release.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ButtonSmasher : MonoBehaviour
{
    [SerializeField] private Image _buttonImage;
    [SerializeField] private BindButton _bindedButton;
    [SerializeField] private AudioClip _smashSFX;
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private Sprite _unpressedSprite;
    [SerializeField] private Sprite _pressedSprite;
    /// <summary>
    /// Fraction removed from the image's scale during a smash; 0.25 shrinks it to 75% of its
    /// original size.
    /// </summary>
    [SerializeField] private float _smashPower = 1f;
    [SerializeField] private float _smashDuration = 0.1f;
    [SerializeField] private bool _playAudio = true;
    [SerializeField] private TMPro.TMP_Text textTMP;

    /// <summary>
    /// Captured once in Start, so each smash restores the same baseline instead of an already
    /// shrunk scale.
    /// </summary>
    private Vector3 _originalScale;
    private Coroutine _smashCoroutine;

    void Start()
    {
        if (_buttonImage != null)
        {
            _originalScale = _buttonImage.rectTransform.localScale;
        }

        // Get the AudioSource component if not assigned
        if (_audioSource == null)
        {
            _audioSource = GetComponent<AudioSource>();
        }
    }

    void Update()
    {
        if (_bindedButton != BindButton.None)
        {
            if (Input.GetKey(GetKeyCode(_bindedButton)))
            {
                // Comparing sprites detects the change from released to pressed, so the label
                // shift and sound happen once per press rather than on every held frame; the -12
                // here must stay paired with the +12 on release.
                if(_buttonImage.sprite != _pressedSprite)
                {
                    _buttonImage.sprite = _pressedSprite;
                    textTMP.transform.position = new Vector3(textTMP.transform.position.x, textTMP.transform.position.y -12f, textTMP.transform.position.z);
                    if(_playAudio)
                        PlaySmashSFX();
                }

                SmashButton();
            }
            else
            {
                if(_buttonImage.sprite != _unpressedSprite)
                {
                    textTMP.transform.position = new Vector3(textTMP.transform.position.x, textTMP.transform.position.y + 12f, textTMP.transform.position.z);
                    _buttonImage.sprite = _unpressedSprite;
                }
            }
        }
    }

    private KeyCode GetKeyCode(BindButton bindButton)
    {
        switch (bindButton)
        {
            case BindButton.A:
                return KeyCode.A;
            case BindButton.D:
                return KeyCode.D;
            case BindButton.Left:
                return KeyCode.LeftArrow;
            case BindButton.Right:
                return KeyCode.RightArrow;
            default:
                return KeyCode.None;
        }
    }

    private void SmashButton()
    {
        if (_buttonImage == null)
        {
            return;
        }

        // Stopping the running effect keeps an older coroutine from restoring the scale early and
        // clearing the handle of the new one.
        if (_smashCoroutine != null)
        {
            StopCoroutine(_smashCoroutine);
        }

        _smashCoroutine = StartCoroutine(SmashEffect());
    }

    private void PlaySmashSFX()
    {
        if (_smashSFX != null && _audioSource != null)
        {
            _audioSource.PlayOneShot(_smashSFX);
        }
    }

    private IEnumerator SmashEffect()
    {
        _buttonImage.rectTransform.localScale = _originalScale * (1f - _smashPower);
        yield return new WaitForSeconds(_smashDuration);
        _buttonImage.rectTransform.localScale = _originalScale;
        // Cleared so that SmashButton does not try to stop a coroutine that has already finished.
        _smashCoroutine = null;
    }

    public enum BindButton
    {
        None,
        A,
        D,
        Left, 
        Right
    }
}
