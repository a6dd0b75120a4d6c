/*
 * Base for game states that exposes the integer state id as an EStateID value.
 */
using LanreTec;
using UnityEngine;

public abstract class AGameState : AState
{
    public EStateID StateID => (EStateID)Id;

    public AGameState(EStateID id) : base((int)id)
    {
    }
}
