// Rules of the LanreTec framework the jobs rely on: module lifetime, state machines, event binding.
using System.Collections.Generic;
using LanreTec;
using UnityEngine;
using Xunit;

[Collection("Host")]
public class FrameworkTests
{
    /// <summary>
    /// Static and shared by all tests in this class; tests that check it clear it first, and the
    /// assertions compare its exact order.
    /// </summary>
    static readonly List<string> Log = new List<string>();

    class Mod : AModule
    {
        public string Name;
        public List<Mod> Children = new List<Mod>();
        /// <summary>
        /// Children are added during the parent's initialization in list order, so their "init"
        /// lines follow the parent's.
        /// </summary>
        protected override void HandleInitialization() { Log.Add("init " + Name); foreach (var c in Children) AddModule(c); }
        protected override void HandleUninitialization() { Log.Add("uninit " + Name); }
        public void Add(Mod m) { AddModule(m); }
    }

    class St : AState
    {
        public string Name; public int Updates;
        public St(int id, string name, params St[] subs) : base(id) { Name = name; foreach (var s in subs) FSM.AddState(s); }
        public St Sub;
        public readonly AEvent<int> Ev = new AEvent<int>();
        public int Hits;
        /// <summary>
        /// Entering binds Ev through the state's binder, then, when Sub is set, moves the state's
        /// own machine into it, which gives the nested entry order.
        /// </summary>
        protected override void HandleEnter(AState prev) { Log.Add("enter " + Name); m_Binder.Bind(Ev, () => Hits++); if (Sub != null) FSM.TransitionTo(Sub); }
        protected override void HandleLeave(AState next) { Log.Add("leave " + Name); }
        protected override void HandleUpdate() { Updates++; }
    }

    class Flow : AFSMModule
    {
        public St A = new St(1, "a");
        /// <summary>
        /// A is replaced on initialization; the test that initializes twice checks A is the same
        /// object, so the second call does not run this again.
        /// </summary>
        protected override void HandleInitialization() { base.HandleInitialization(); A = new St(1, "a"); FSM.AddState(A); FSM.TransitionTo(A); }
    }

    static Mod NewMod(string name) { var m = new GameObject(name).AddComponent<Mod>(); m.Name = name; return m; }

    [Fact]
    public void ModulesInitializeInOrderOnceAndUninitializeInReverse()
    {
        Host.Reset(); Log.Clear();
        var p = NewMod("p"); var a = NewMod("a"); var b = NewMod("b");
        p.Children.Add(a); p.Children.Add(b);
        p.Initialize();
        // The second call adds nothing to Log.
        p.Initialize();
        var c = NewMod("c");
        // A module added after initialization is initialized at once, giving "init c".
        p.Add(c);
        Assert.Equal(new[] { "init p", "init a", "init b", "init c" }, Log);
        Log.Clear();
        p.Uninitialize();
        // Uninitialization runs in reverse order of addition, and a second call adds nothing.
        p.Uninitialize();
        Assert.Equal(new[] { "uninit c", "uninit b", "uninit a", "uninit p" }, Log);
    }

    [Fact]
    public void TransitionsLeaveThenEnterAndResetLeaves()
    {
        Log.Clear();
        var fsm = new FSM();
        var a = new St(1, "a"); var b = new St(2, "b");
        fsm.AddState(a); fsm.AddState(b);
        // -1 means no current state, both before any transition and after Reset.
        Assert.Equal(-1, fsm.CurrentStateId);
        fsm.TransitionTo(a);
        fsm.TransitionTo(b);
        Assert.Equal(2, fsm.CurrentStateId);
        fsm.Reset();
        Assert.Equal(-1, fsm.CurrentStateId);
        Assert.Equal(new[] { "enter a", "leave a", "enter b", "leave b" }, Log);
    }

    [Fact]
    public void NestedEntryBubblesUpAndLeavingResetsSubStates()
    {
        Log.Clear();
        var leaf = new St(3, "leaf");
        var mid = new St(2, "mid", leaf) { Sub = leaf };
        var top = new St(1, "top", mid) { Sub = mid };
        var other = new St(4, "other");
        var fsm = new FSM();
        fsm.AddState(top); fsm.AddState(other);
        var ids = new List<int>();
        var binder = new AEventBinder();
        // The event fires once per state being entered, outer first: top 1, mid 2, leaf 3.
        binder.Bind<int>(fsm.OnHierarchyAboutToChange, ids.Add);
        fsm.TransitionTo(top);
        Assert.Equal(new[] { 1, 2, 3 }, ids);
        // One update of the outer machine reaches the innermost state.
        fsm.Update();
        Assert.Equal(1, leaf.Updates);
        fsm.TransitionTo(other);
        Assert.Equal(new[] { "enter top", "enter mid", "enter leaf", "leave leaf", "leave mid", "leave top", "enter other" }, Log);
    }

    [Fact]
    public void BinderUnbindsOneOrAllAndStatesUnbindOnLeave()
    {
        var e0 = new AEvent(); var e1 = new AEvent<int>(); var e2 = new AEvent<int, bool>();
        int n0 = 0, n1 = 0, n1p = 0, n2 = 0;
        System.Action h0 = () => n0++;
        var binder = new AEventBinder();
        binder.Bind(e0, h0);
        binder.Bind<int>(e1, v => n1 += v);
        // This overload binds a handler that ignores the int.
        binder.Bind<int>(e1, () => n1p++);
        binder.Bind<int, bool>(e2, (v, f) => n2++);
        e0.Invoke(); e1.Invoke(5); e2.Invoke(1, true);
        Assert.Equal((1, 5, 1, 1), (n0, n1, n1p, n2));
        // Removes only h0; the e1 and e2 handlers stay bound until the Unbind() with no arguments.
        binder.Unbind(e0, h0);
        e0.Invoke();
        Assert.Equal(1, n0);
        binder.Unbind();
        e1.Invoke(5); e2.Invoke(1, true);
        Assert.Equal((5, 1, 1), (n1, n1p, n2));

        var fsm = new FSM(); var s = new St(1, "s");
        fsm.TransitionTo(s);
        s.Ev.Invoke(0);
        // Reset leaves s, which drops the binding made on enter, so Hits stays at 1.
        fsm.Reset();
        s.Ev.Invoke(0);
        Assert.Equal(1, s.Hits);
    }

    [Fact]
    public void FlowInitializedTwiceRunsOneMachineDrivenByFrames()
    {
        Host.Reset(); Log.Clear();
        var flow = new GameObject("flow").AddComponent<Flow>();
        flow.Initialize();
        var first = flow.A;
        flow.Initialize();
        Assert.Same(first, flow.A);
        // Each host frame updates the flow's machine once: 3 frames, 3 updates.
        for (int i = 0; i < 3; i++) Host.RunFrame();
        Assert.Equal(3, flow.A.Updates);
        flow.Uninitialize();
        Assert.Equal(-1, flow.FSM.CurrentStateId);
        Assert.Equal(new[] { "enter a", "leave a" }, Log);
    }
}
