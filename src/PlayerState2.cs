/*
 * Groups a player's hit list and state machines into one serializable record; both lists start
 * null until assigned.
 */
using System;
using System.Collections.Generic;
[Serializable]
public class PlayerState2
{
    public List<THit> Collisions { get; set; }
    public List<TStateMachine> stateMachines;
    public TStateMachine attackStateMachine;
    public TStateMachine damageStateMachine;
    public TStateMachine defenseStateMachine;
    public TStateMachine neutralStateMachine;
}
