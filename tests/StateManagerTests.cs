using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StateManagerTests
{
    [Fact]
    public void StepsClampAtBothEndsAndStatesAreSetAndAdded()
    {
        var sm = new GameObject("States").AddComponent<StateManager>();
        sm.Init(new List<string> { "a", "b", "c" });
        Assert.Equal("a", sm.nowState);

        Assert.Equal("a", sm.backState);       // clamps at the first
        Assert.Equal("a", sm.nextState);       // returns to the saved point
        Assert.Equal("b", sm.nextState);
        Assert.Equal("c", sm.nextState);
        Assert.Equal("c", sm.nextState);       // clamps at the last
        Assert.True(sm.IsLast(sm.nowState));

        sm.SetState("missing");                // not in the list: goes to the first
        Assert.Equal("a", sm.nowState);
        Assert.Equal("c", sm.nextState);       // back to the point saved by SetState

        sm.AddState("d", "a");                 // after its reference
        sm.AddState("e", "missing");           // no reference: at the front
        sm.AddState("d");                      // already there: not added again
        sm.SetState("c");
        Assert.Equal("b", sm.backState);
        Assert.Equal("d", sm.backState);
        Assert.Equal("a", sm.backState);
        Assert.Equal("e", sm.backState);
        Assert.False(sm.IsLast(sm.nowState));

        sm.SetState("c");
        sm.RemoveState("c");                   // the current and last: the point moves onto the new last
        Assert.Equal("b", sm.nowState);
        Assert.True(sm.IsLast(sm.nowState));
    }
}
