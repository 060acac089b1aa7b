/*
 * Global state whose Enter only records Time.time in currentTime. Every other hook is empty and
 * does not call the base State.
 */
using Assets.Script.Common.StateMachine;
using UnityEngine;

public class GlobalState : State
{
    public float currentTime;

    public static string StateName
    {
        get { return typeof (GlobalState).Name; }
    }

    public override void Create()
    {

    }

    public override void Destory()
    {
        
    }

    public override void Enter()
    {
        // This is scaled game time, not the realtimeSinceStartup clock SoundManager uses.
        currentTime = Time.time ;
    }

    public override void Update()
    {
       
    }

    public override void Exit()
    {

    }
}
