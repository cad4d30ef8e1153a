/*
 * Maps event names to ordered lists of handlers. Add registers a handler at most once per name,
 * and Remove unregisters it. Dispatch calls each handler for a name in the order they were added,
 * passing all of them the same argument array. Names with no list are ignored by Remove and
 * Dispatch.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Jalledex {
    public class EventDispatcher : Singleton<EventDispatcher>
    {
        public delegate void EventHandler(params object[] p);
        Dictionary<string, List<EventHandler>> evtTable = new Dictionary<string, List<EventHandler>>();

        public bool Exist(string evtName, EventHandler func)
        {
            List<EventHandler> funcs = null;
            // Delegate equality compares both target and method, so the same instance method added
            // twice counts as a duplicate.
            return evtTable.TryGetValue(evtName, out funcs) && funcs.Contains(func);
        }

        public void Add(string evtName, EventHandler func)
        {
            if (Exist(evtName, func))
            {
                return;
            }

            List<EventHandler> funcList = null;
            if (!evtTable.TryGetValue(evtName, out funcList))
            {
                funcList = new List<EventHandler>();
                evtTable[evtName] = funcList;
            }
            funcList.Add(func);
        }

        public void Remove(string evtName, EventHandler func)
        {
            List<EventHandler> funcList = null;
            if (evtTable.TryGetValue(evtName, out funcList))
            {
                // An emptied list stays in the table, and Dispatch then loops zero times.
                funcList.Remove(func);
            }
        }

        public void Dispatch(string evtName, params object[] p)
        {
            List<EventHandler> funcList = null;
            if (evtTable.TryGetValue(evtName, out funcList))
            {
                // Count is read on every pass, so a handler added to this name during dispatch is
                // also called in the same pass.
                for (int i = 0; i < funcList.Count; i++)
                {
                    funcList[i](p);
                }
            }
        }
    }
}
