/*
 * Gives other scripts one shared BGM component through Instance so they can stop the background
 * music.
 */
using UnityEngine;

public class BGMManager : MonoBehaviour
{
    public static BGMManager Instance;

    [SerializeField] AudioSource _audioSource;

    private void Start()
    {
        if(Instance == null)
        {
            Instance = this;
        }
        else
        {
            // Only this duplicate component is removed; its GameObject stays.
            Destroy(this);
        }
    }

    private void Update()
    {
        
    }

    public void StopBGM()
    {
        _audioSource.Stop();
    }
}
