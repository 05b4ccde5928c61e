namespace Solribex.Presentation.View.SolribexEngine.Util;

/// <summary>Runs when the machine enters the node's state.</summary>
public delegate void OnEntry<T>(StateMachine<T> state);

/// <summary>Runs on each Update while in the node's state; it may change CurrentState.</summary>
public delegate void OnUpdate<T>(StateMachine<T> state);

/// <summary>Runs when the machine leaves the node's state.</summary>
public delegate void OnExit<T>(StateMachine<T> state);

public class StateNode<T>(T state, OnEntry<T> onEntry, OnUpdate<T> onUpdate, OnExit<T> onExit)
{
    public T State { get; } = state;
    public OnEntry<T> OnEntry { get; } = onEntry;
    public OnUpdate<T> OnUpdate { get; } = onUpdate;
    public OnExit<T> OnExit { get; } = onExit;
}

/// <summary>
/// A finite state machine over the states of its nodes; the first node is the initial state.
/// Update runs the current node's OnUpdate; if that changed CurrentState, the old node's OnExit
/// and then the new node's OnEntry run.
/// </summary>
public class StateMachine<T>
{
    private readonly StateNode<T>[] nodes;
    private StateNode<T> current;

    public StateMachine(params StateNode<T>[] nodes)
    {
        this.nodes = nodes;
        current = nodes[0];
        CurrentState = current.State;
        current.OnEntry(this);
    }

    public T CurrentState { get; set; }

    public void Update()
    {
        current.OnUpdate(this);
        if (InState(current.State))
            return;

        current.OnExit(this);
        current = nodes.First(node => InState(node.State));
        current.OnEntry(this);
    }

    public bool InState(T state) => EqualityComparer<T>.Default.Equals(CurrentState, state);
}
