/*
 * Gives each active player without a pawn a random pawn spawner from the scene. The latest spawner
 * to wake becomes the static active one and spawns at once. Players who join later trigger the
 * same method through PlayerController.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class PlayerSpawner : MonoBehaviour
{
    private static PlayerSpawner s_ActiveController;
    public static PlayerSpawner ActiveController => s_ActiveController;
    
    public void SpawnPlayerPawns()
    {
        var playerSpawnList = new List<PawnSpawner>(FindObjectsOfType<PawnSpawner>());
        // With no spawners in the scene, nobody gets a pawn.
        if (playerSpawnList.Count == 0)
            return;
        
        foreach (var playerController in PlayerController.ActivePlayerControllers)
        {
            if (!playerController.PossessedPawn)
            {
                // When every spawner has been drawn, the list is refilled from the scene, so with
                // three spawners a fourth player reuses one of them.
                if (playerSpawnList.Count == 0)
                {
                    Debug.LogError("Not enough spawners for players! Reusing");
                    playerSpawnList.AddRange(FindObjectsOfType<PawnSpawner>());
                }
                playerSpawnList.UnorderedRemove(Random.Range(0, playerSpawnList.Count)).SpawnAndPossess(playerController);
            }
        }
    }

    void Awake()
    {
        s_ActiveController = this;
        SpawnPlayerPawns();
    }
}
