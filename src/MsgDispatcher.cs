/*
 * A two-level publish/subscribe registry: each module name maps to a controller, and each
 * controller maps message names to lists of receiver-and-callback pairs. Module and message keys
 * come from ToString(), so an enum value and a string with the same text address the same entry.
 * RegisterEvent creates module controllers on demand, and nothing removes them. SendEvent calls
 * every handler of a message synchronously with the given parameters. Empty names, unknown modules
 * and duplicate registrations are reported through Debug.LogError and otherwise ignored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IMsgReceiver
{
}

public interface IMsgSender
{
}

internal static class MsgDispatcher
{
    #region Static Fields

    private static readonly Dictionary<string, ModuleLocalMsgController> mMsgHandlerDict =
        new Dictionary<string, ModuleLocalMsgController>();

    #endregion

    #region Methods

    /// <summary>
    /// Extension methods can be called on a null reference, so a null self is accepted here;
    /// SendLocalMsg later removes such an entry without running its callback.
    /// </summary>
    public static void RegisterEvent(this IMsgReceiver self, object ModuleName, object MsgName, Action<object[]> action)
    {
        var tModuleName = ModuleName.ToString();
        var tMsgName = MsgName.ToString();
        if (String.IsNullOrEmpty(tModuleName))
        {
            Debug.LogError("RegisterModule:" + tModuleName + " is Null or Empty!!!");
            return;
        }
        if (!mMsgHandlerDict.ContainsKey(tModuleName))
            mMsgHandlerDict[tModuleName] = new ModuleLocalMsgController(tModuleName);

        mMsgHandlerDict[tModuleName].RegisterLocalMsg(self, tMsgName, action);
    }

    public static void DetachEvent(this IMsgReceiver self, object ModuleName, object MsgName, Action<object[]> action)
    {
        var tModuleName = ModuleName.ToString();
        var tMsgName = MsgName.ToString();
        if (String.IsNullOrEmpty(tModuleName))
        {
            Debug.LogError("DetachModule:" + tModuleName + " is Null or Empty!!!");
            return;
        }
        // Unlike registration, detaching never creates a module controller.
        if (!mMsgHandlerDict.ContainsKey(tModuleName))
        {
            Debug.LogError("DetachModule:" + tModuleName + " is not exsist!!!");
            return;
        }
        mMsgHandlerDict[tModuleName].DetachLocalMsg(self, tMsgName, action);
    }

    public static void SendEvent(this IMsgSender sender, object ModuleName, object MsgName, params object[] paramList)
    {
        var tModuleName = ModuleName.ToString();
        var tMsgName = MsgName.ToString();
        if (String.IsNullOrEmpty(tModuleName))
        {
            Debug.LogError(tModuleName + " Module SendMsg is Null or Empty!!!");
            return;
        }
        // A module exists once anything has registered in it, even if every handler has since been
        // detached; in that case the message-level check in SendLocalMsg reports the miss.
        if (!mMsgHandlerDict.ContainsKey(tModuleName))
        {
            Debug.LogError(tModuleName + " Module SendMsg is UnRegister!!!");
            return;
        }
        mMsgHandlerDict[tModuleName].SendLocalMsg(sender, tMsgName, paramList);
    }

    #endregion

    #region Nested Types

    private class LocalMsgHandler
    {
        #region Fields

        public readonly Action<object[]> action;

        public readonly IMsgReceiver Receiver;

        #endregion

        #region Constructors

        public LocalMsgHandler(IMsgReceiver receiver, Action<object[]> Action)
        {
            Receiver = receiver;
            action = Action;
        }

        #endregion
    }

    /// <summary>
    /// Holds the handler lists of one module; moduleName is used only to prefix log messages.
    /// </summary>
    private class ModuleLocalMsgController
    {
        #region Fields

        private readonly Dictionary<string, List<LocalMsgHandler>> mMsgHandlerDict =
            new Dictionary<string, List<LocalMsgHandler>>();

        private string moduleName;

        #endregion

        #region Constructors

        public ModuleLocalMsgController(string ModuleName)
        {
            moduleName = ModuleName;
        }

        #endregion

        #region Methods

        public void RegisterLocalMsg(IMsgReceiver self, string msgName, Action<object[]> action)
        {
            if (String.IsNullOrEmpty(msgName))
            {
                Debug.LogError(moduleName + " RegisterMsg:" + msgName + " is Null or Empty!!!");
                return;
            }
            if (action == null)
            {
                Debug.LogError(moduleName + " RegisterMsg:" + msgName + " callback is Null!!!");
                return;
            }
            if (!mMsgHandlerDict.ContainsKey(msgName))
                mMsgHandlerDict[msgName] = new List<LocalMsgHandler>();

            var tList = mMsgHandlerDict[msgName];
            foreach (var WatcherItem in tList)
            {
                // Delegate equality compares target and method. Registering the same method of the
                // same object twice is therefore rejected, even through two separate method-group
                // conversions, while the same method under a different receiver is allowed.
                if (WatcherItem.Receiver == self && WatcherItem.action == action)
                {
                    Debug.LogError(moduleName + " RegisterMsg:" + msgName + " ayready Register!!!");
                    return;
                }
            }
            tList.Add(new LocalMsgHandler(self, action));
        }

        public void DetachLocalMsg(IMsgReceiver self, string msgName, Action<object[]> action)
        {
            if (String.IsNullOrEmpty(msgName))
            {
                Debug.LogError(moduleName + " DetachLocalMsg:" + msgName + " is Null or Empty!!!");
                return;
            }
            if (action == null)
            {
                Debug.LogError(moduleName + " DetachLocalMsg:" + msgName + " action is Null!!!");
                return;
            }
            if (mMsgHandlerDict.ContainsKey(msgName))
            {
                var tList = mMsgHandlerDict[msgName];
                // Returning right after Remove keeps the foreach valid, because continuing to
                // enumerate a modified list would throw. An emptied list removes its message key,
                // so later sends report that message as unregistered.
                foreach (var WatcherItem in tList)
                {
                    if (WatcherItem.Receiver == self && WatcherItem.action == action)
                    {
                        tList.Remove(WatcherItem);
                        if (tList.Count == 0)
                            mMsgHandlerDict.Remove(msgName);
                        Debug.LogError(moduleName + " DetachLocalMsg:" + msgName + " Success!!!");
                        return;
                    }
                }
            }
        }

        public void SendLocalMsg(IMsgSender sender, string msgName, params object[] paramList)
        {
            if (String.IsNullOrEmpty(msgName))
            {
                Debug.LogError(moduleName + " SendMsg is Null or Empty!!!");
                return;
            }
            if (!mMsgHandlerDict.ContainsKey(msgName))
            {
                Debug.LogError(moduleName + " SendMsg is UnRegister!!!");
                return;
            }
            var tList = mMsgHandlerDict[msgName];

            // Walks from the end so that removing the current entry does not shift any entry still
            // to be visited. Handlers added by a callback during this pass sit at or beyond tLen
            // and are not called until the next send.
            var tLen = tList.Count;
            for (var i = tLen - 1; i >= 0; i--)
            {
                var WatcherItem = tList[i];
                if (WatcherItem.Receiver != null)
                    WatcherItem.action(paramList);
                else
                    tList.Remove(WatcherItem);
            }
        }

        #endregion
    }

    #endregion
}
