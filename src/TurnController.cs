/*
 * Runs the enemy phase of each turn one enemy at a time, then after a short lag respawns enemies,
 * refreshes the player's vision and hands back control. EndTurn sets processing and starts
 * ProcessTurn, and each Unit.ProcessTurn gets NextEnemy as its callback, so the next enemy acts
 * only once the previous one calls back. After the last enemy, WaitForAnimation waits kTurnLag
 * seconds and PostProcess clears processing.
 */
using UnityEngine;
using System.Collections;
using Mad;
using System.Collections.Generic;

public class TurnController : MonoBehaviour {
    List<Unit> enemies = new List<Unit>();
    int currentEnemyIndex;
    public bool processing;
    int turns;

    public void Reset()
    {
        enemies.Clear();
        processing = false;
        turns = 0;
    }

    public void AddEnemy(Unit unit){
        enemies.Add(unit);
    }

    public void ProcessTurn(){
        // Starts at -1 because NextEnemy increments first; with no enemies it goes straight to the
        // wait.
        currentEnemyIndex = -1;
        NextEnemy();
    }

    void NextEnemy(){
        currentEnemyIndex++;
        if(currentEnemyIndex < enemies.Count){
            enemies[currentEnemyIndex].ProcessTurn(NextEnemy);
        }else{
            // Stopping by name first keeps a single pending wait and restarts its delay if one was
            // already running.
            StopCoroutine("WaitForAnimation");
            StartCoroutine("WaitForAnimation");
        }
    }

    void PostProcess(){
        turns++;
        // turns counts finished enemy phases, so with kRespawnRate 40 a respawn happens at 40, 80
        // and so on, never on level 0.
        if(GameController.instance.scoreController.Levels > 0 && turns % Definitions.kRespawnRate == 0){
            GameController.instance.board.Respawner(enemies.Count);
        }
        processing = false;
        int fov = IsTown() ? 8 : Definitions.kDefaultFOV;
        GameController.instance.player.UpdateVision(fov);
        // A false result from FinishTurn starts another enemy phase without waiting for the
        // player.
        if(!GameController.instance.player.FinishTurn()){
            EndTurn();
        }
    }

    public bool IsTown(){
        int level = GameController.instance.scoreController.Levels;
        if(level == 0 || level == 5 || level == 13)
            return true;
        return false;
    }

    public void RemoveEnemy(Unit enemy){
        enemies.Remove(enemy);
    }

    public void EndTurn(){
        processing = true;
        ProcessTurn();
    }

    public void Skip(){
        GameController.instance.player.FinishTurn();
        GameController.instance.player.UpdateVision(Definitions.kDefaultFOV);
        EndTurn();
        StartCoroutine("Skipping");
    }

    /// <summary>
    /// After a 0.5 s delay, ends a turn every 0.01 s until StopSkip, calling EndTurn whether or not
    /// the previous phase has finished.
    /// </summary>
    IEnumerator Skipping(){
        yield return new WaitForSeconds(0.5f);
        while(true){
            yield return new WaitForSeconds(0.01f);
            GameController.instance.player.FinishTurn();
            EndTurn();
        }
    }

    public void StopSkip(){
        StopCoroutine("Skipping");
    }

    public void TurnLag(){
        StopCoroutine("WaitTurnLag");
        StartCoroutine("WaitTurnLag");
    }

    IEnumerator WaitForAnimation(){
        yield return new WaitForSeconds(Definitions.kTurnLag);
        PostProcess();
    }

    IEnumerator WaitTurnLag(){
        yield return new WaitForSeconds(Definitions.kTurnLag);
        processing = false;
    }

    public void RevealEnemies(){
        foreach(var enemy in enemies){
            enemy.ShowMiniMap();
        }
    }

    public void Hunt()
    {
        foreach (var enemy in enemies)
        {
            if (enemy.GetComponent<Enemy>() != null)
            {
                ((Enemy)enemy).Hunt();
            }
        }
    }
}
