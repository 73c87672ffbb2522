using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent singleton that counts despawned cars, runs the win and lose sequences and moves
/// through LevelNames.
/// </summary>
[RequireComponent(typeof(BGMController))]
public class GameStateController : MonoBehaviour
{
    /// <summary>
    /// The win starts on the despawn after this count, so with 30 the 31st car wins.
    /// </summary>
    [SerializeField] private int _requiredCars = 30;
    
    [SerializeField] private string[] LevelNames;
    
    [SerializeField] private AudioClip LevelBGM; 
    
    private int _currentLevel;
    
    private int _carsDespawned;
    
    public bool InLoseSequence { get; private set; }
    
    public bool InWinSequence { get; private set; }

    public static GameStateController Instance { get; set; }

    void Start()
    {
        // A copy arriving with a later scene load destroys its whole object, so only the first
        // controller and its listeners remain.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        
        Instance = this;
        
        DontDestroyOnLoad(gameObject);
        
        EventManager.Instance.AddListener<CarWaitingInSpawnAreaEvent>((e) =>
            {
                // Stuck cars raise the event every physics step, so these flags keep a second
                // sequence from starting.
                if (!InLoseSequence && !InWinSequence)
                {
                    StartCoroutine(Instance.LoseSequence());
                }
            }
        );
        
        EventManager.Instance.AddListener<CarDespawnEvent>((e) =>
        {
            // The counter is incremented before the comparison.
            if (++_carsDespawned > _requiredCars && !InWinSequence && !InLoseSequence)
            {
                StartCoroutine(WinSequence());
            }
        });
        
    }

    /// <summary>
    /// This object survives scene loads, so the coroutine keeps running after BackToMenu and clears
    /// the flag, which GameUI shows while it is set.
    /// </summary>
    IEnumerator LoseSequence()
    {
        Debug.Log("You lose!");
        InLoseSequence = true;
        yield return new WaitForSeconds(3.0f);
        //Screen would be displayed for a while here
        BackToMenu();
        InLoseSequence = false;
    }

    void BackToMenu()
    {
        BGMController.Instance?.StopMusic();
        // The scene name must match a scene in the build.
        SceneManager.LoadScene("Frontend", LoadSceneMode.Single);
    }

    IEnumerator WinSequence()
    {
        Debug.Log("You win!");
        InWinSequence = true;
        yield return new WaitForSeconds(3.0f);
        //Screen would be displayed for a while here
        NextLevel();
        InWinSequence = false;
    }

    void NextLevel()
    {
        // After the last entry in LevelNames, play wraps to the first level and returns to the
        // menu.
        ++_currentLevel;
        if (_currentLevel < LevelNames.Length)
        {
            LoadCurrentLevel();
        }
        else 
        {
            _currentLevel = 0;
            BackToMenu();
        }
    }

    /// <summary>
    /// Called from the frontend once a player presses Start.
    /// </summary>
    internal void StartGame()
    {
        _currentLevel = 0;
        LoadCurrentLevel();
    }

    void LoadCurrentLevel()
    {
        // PlayMusic does not restart a clip that is already playing, so the music runs on across
        // levels.
        PlayBGM();
        // Every level, also the first after a loss, counts its cars from zero; cars removed during
        // the win wait do not count toward the next.
        _carsDespawned = 0;
        SceneManager.LoadScene(LevelNames[_currentLevel], LoadSceneMode.Single);
    }
    
    void PlayBGM()
    {
        BGMController.Instance?.PlayMusic(LevelBGM);
    }
}

/// <summary>
/// Raised when a car is waiting to spawn and not allowed to
/// </summary>
internal class CarWaitingInSpawnAreaEvent : GameEvent
{
    
}

/// <summary>
/// Raised when a car enters the despawn area
/// </summary>
internal class CarDespawnEvent : GameEvent
{
    
}
