// Order and Chaos sweeping over the level; the swap rule.
using System.Collections.Generic;
using System.Linq;
using Game;
using Levels;
using UnityEngine;
using Xunit;
using State = Game.GameEntity.State;

namespace Tests;

public class StateTests
{
    [Fact]
    public void WorldSweepsBetweenOrderAndChaos()
    {
        // The custom level holds three dummies used as left, right and inverted; the inverted one
        // always takes the state opposite to the others.
        Kit.Custom(new[] { Kit.Wave(false, 1) }, -8, 8, 0);
        var states = StateManager.inst;
        var progress = new List<float>();
        states.StateProgressChanged += (s, e) => progress.Add(((Levels.StateEventArgs)e).StateProgress);
        var dummies = LevelManager.inst.levelObjectInstances.Select(t => t.GetComponent<GameEntity>()).ToArray();
        GameEntity left = dummies[0], right = dummies[1], inverted = dummies[2];
        inverted.invertedState = true;
        // About 1.9 s in, progress reads near 40, yet no entity has changed state.
        Play.Do("wait 1.9");
        Assert.InRange(progress[^1], 38, 42);
        Assert.Equal((State.Order, State.Order, State.Chaos), (left.state, right.state, inverted.state));

        // Entities flip only when the sweep reaches them: at 5.5 s the Chaos transition is running
        // with nothing flipped, at 6.7 s only left has flipped, and by 10.6 s the sweep is over,
        // every entity has swapped and the shader's TransitionProgress is back to 0.
        Play.Do("wait 3.6");
        Assert.Equal(StateManager.Transition.Chaos, states.TransitionStatus);
        Assert.Equal((State.Order, State.Order, State.Chaos), (left.state, right.state, inverted.state));
        Play.Do("wait 1.2");
        Assert.Equal((State.Chaos, State.Order, State.Chaos), (left.state, right.state, inverted.state));
        Play.Do("wait 3.9");
        Assert.Equal(StateManager.Transition.Inactive, states.TransitionStatus);
        Assert.Equal((State.Chaos, State.Chaos, State.Order), (left.state, right.state, inverted.state));
        Assert.Equal(0f, (float)Shader.globals["TransitionProgress"]);

        // While paused, no progress events arrive; asking for Chaos, already current, sends none
        // either, but asking for Order jumps progress straight to 100.
        states.Pause();
        int events = progress.Count;
        Play.Do("wait 0.5");
        Assert.Equal(events, progress.Count);
        states.TriggerTransitionTo(State.Chaos);
        Assert.Equal(events, progress.Count);
        states.TriggerTransitionTo(State.Order);
        Assert.Equal(100, progress[^1]);
        Play.Do("wait 0.5");
        Assert.Equal(StateManager.Transition.Inactive, states.TransitionStatus);
        states.Unpause(true);
        Play.Do("wait 2.2");
        Assert.Equal(StateManager.Transition.Order, states.TransitionStatus);
        Assert.Equal((State.Order, State.Chaos), (left.state, right.state));
        states.TriggerTransition();
        Play.Do("wait 2.4");
        Assert.Equal(StateManager.Transition.Inactive, states.TransitionStatus);
        Assert.Equal(State.Chaos, left.state);
        Assert.Equal(0f, Kit.Field<float>(states, "_transitionProgress"));
        // Once a sweep finishes, progress sends no events until the next one starts.
        events = progress.Count;
        Play.Do("wait 0.5");
        Assert.Equal(events, progress.Count);

        // With the threshold set to 10, Reset(Order) brings left back to Order within 0.1 s.
        Example.Host.Set(states, "transitionThreshold", 10f);
        states.Reset(State.Order);
        Play.Do("wait 0.1");
        Assert.Equal(State.Order, left.state);
    }

    [Fact]
    public void UpdateStateSwapsByThresholdAndInversion()
    {
        Kit.Custom(new[] { Kit.Wave(false, 1) });
        var states = StateManager.inst;
        GameEntity entity = LevelManager.inst.enemyInstances[0];
        var seen = new List<State>();
        entity.StateChanged += (s, e) => seen.Add(((Game.StateEventArgs)e).state);
        // UpdateState raises StateChanged only on a real change, so the repeated calls add
        // nothing; after Reset(Chaos) the inverted entity takes Order, and clearing the inversion
        // sends it back to Chaos.
        states.UpdateState(entity);
        Assert.Empty(seen);
        entity.invertedState = true;
        states.UpdateState(entity);
        states.UpdateState(entity);
        Assert.Equal(new[] { State.Chaos }, seen);
        states.Reset(State.Chaos);
        states.UpdateState(entity);
        Assert.Equal(State.Order, entity.state);
        entity.invertedState = false;
        states.UpdateState(entity);
        states.UpdateState(entity);
        Assert.Equal(new[] { State.Chaos, State.Order, State.Chaos }, seen);
    }
}
