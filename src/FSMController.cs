/*
 * A string-keyed finite state machine. States are registered with optional enter and exit
 * callbacks, and named orders link a source state to a target state. HandleEvent moves between
 * states along these orders. Start must be called after the states exist; until then HandleEvent
 * does nothing.
 */
using System.Collections.Generic;

public class FSMController
{
    public FSMController()
    {
    }

    #region Delegates

    public delegate void FSMCallfunc(params object[] param);

    #endregion

    #region Fields

    private readonly Dictionary<string, FSMState> mStateDict = new Dictionary<string, FSMState>();

    #endregion

    #region Properties

    public FSMState State { get; private set; }

    #endregion

    #region Public Methods

    /// <summary>
    /// Adding a name that already exists replaces that state and drops the orders already attached
    /// to it.
    /// </summary>
    public void AddState(string stateName, FSMCallfunc enter = null, FSMCallfunc exit = null)
    {
        mStateDict[stateName] = new FSMState(stateName, enter, exit);
    }

    /// <summary>
    /// fromState must already be registered, or the indexer throws; toState is only looked up when
    /// the order fires. Adding the same order twice keeps the later one.
    /// </summary>
    public void AddTranslation(string fromState, string orderName, string toState, FSMCallfunc callfunc)
    {
        mStateDict[fromState].TranslationDict[orderName] = new FSMTranslation(fromState, orderName, toState, callfunc);
    }

    /// <summary>
    ///     启动
    /// </summary>
    public void Start(string name)
    {
        // Calls onEnter with no arguments, and the previous state's onExit is not called.
        State = mStateDict[name];
        if (State.onEnter != null)
            State.onEnter();
    }

    /// <summary>
    ///     处理消息
    /// </summary>
    /// <param name="orderName"></param>
    /// <param name="param"></param>
    public void HandleEvent(string orderName, params object[] param)
    {
        if (State != null)
        {
            // Orders not defined for the current state are ignored. The sequence is: exit the old
            // state, run the transition callback with param, switch State, then enter the new
            // state. Only the transition callback receives param. An order from "Idle" to "Idle"
            // runs the exit and then the enter of that same state.
            if (mStateDict[State.stateName].TranslationDict.ContainsKey(orderName))
            {
                if (State.onExit != null)
                    State.onExit();
                var pNowState = mStateDict[State.stateName];
                var pTranslation = pNowState.TranslationDict[orderName];
                if (pTranslation.onTranslationCallback != null)
                    pTranslation.onTranslationCallback(param);
                State = mStateDict[pTranslation.toState];
                if (State.onEnter != null)
                    State.onEnter();
            }
        }
    }

    /// <summary>
    ///     Clear
    /// </summary>
    public void Clear()
    {
        mStateDict.Clear();
        // With State null, HandleEvent does nothing until Start is called again.
        State = null;
    }

    #endregion

    #region Nested Types

    public class FSMState
    {
        public string stateName;

        public FSMCallfunc onEnter;

        public FSMCallfunc onExit;

        public readonly Dictionary<string, FSMTranslation> TranslationDict = new Dictionary<string, FSMTranslation>();

        public FSMState(string name, FSMCallfunc enter = null, FSMCallfunc exit = null)
        {
            stateName = name;
            onEnter = enter;
            onExit = exit;
        }
    }

    public class FSMTranslation
    {
        public string fromState;

        public FSMCallfunc onTranslationCallback;

        public string orderName;

        public string toState;

        public FSMTranslation(string fromState, string orderName, string toState, FSMCallfunc onTranslationCallback)
        {
            this.fromState = fromState;
            this.toState = toState;
            this.orderName = orderName;
            this.onTranslationCallback = onTranslationCallback;
        }
    }

    #endregion
}
