/*
 * Extension methods that use reflection to detach an object's event handlers, keep them, and put
 * them back later. ClearEvents finds, for each matching event, a field named "Event_" plus the
 * event name on the event's declaring type. It stores a non-null field value in a table keyed by
 * the object, then sets the field to null. AddEvents writes the stored value back to the same
 * field. ClearEvents must run before AddEvents, and saved entries stay in place after they are
 * restored.
 */
using SetUp;
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ZalraRo.Models
{
    /// <summary>
    /// 作用用来清除窗口事件并保存 以便显示错误窗口的时候显示当前窗口信息，调用错误窗口后再回复原窗口事件
    /// </summary>
    public static class EventTools
    {
        /// <summary>
        /// Weak keys let an object's saved handlers be collected along with the object. The inner
        /// dictionary maps each backing field to the value it had when it was cleared.
        /// </summary>
        private static readonly ConditionalWeakTable<object, Dictionary<FieldInfo, object>> savedEvents = new ConditionalWeakTable<object, Dictionary<FieldInfo, object>>();

        /// <summary>
        /// 清除绑定事件
        /// </summary>
        /// <param name="ctrl"></param>
        public static void ClearEvents(this Object ctrl, string eventName = "_EventAll")
        {
            if (ctrl == null) return;

            BindingFlags flag = BindingFlags.IgnoreCase | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public;
            EventInfo[] events = ctrl.GetType().GetEvents(flag);
        
            if(events==null|| events.Length<1) return;


            for (int i = 0; i < events.Length; i++)
            {
                try
                {
                    EventInfo eitem = events[i];
                    // "_EventAll" matches every event; any other value must equal the event name
                    // exactly.
                    if (eventName != "_EventAll" && eitem.Name != eventName) continue; //过滤

                    // An event whose declaring type has no such field is skipped.
                    FieldInfo fieldInfo = eitem.DeclaringType.GetField("Event_" + eitem.Name, flag);

                    if (fieldInfo != null)
                    {
                        object handlers = fieldInfo.GetValue(ctrl);
                        // A null value never replaces an earlier saved one, so a second clear
                        // keeps the first saved set.
                        if (handlers != null) savedEvents.GetOrCreateValue(ctrl)[fieldInfo] = handlers;
                        fieldInfo.SetValue(ctrl, null);
                    }
                }
                catch { }
            } 
        }

        /// <summary>
        /// 恢复绑定事件
        /// </summary>
        /// <param name="ctrl"></param>
        public static void AddEvents(this Object ctrl, string eventName = "_EventAll")
        {
            if (ctrl == null) return;

            BindingFlags flag = BindingFlags.IgnoreCase | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public;
            EventInfo[] events = ctrl.GetType().GetEvents(flag);

            if (events == null || events.Length < 1) return;


            for (int i = 0; i < events.Length; i++)
            {
                try
                {
                    EventInfo eitem = events[i];
                    if (eventName != "_EventAll" && eitem.Name != eventName) continue; //过滤


                    FieldInfo fieldInfo = eitem.DeclaringType.GetField("Event_" + eitem.Name, flag);

                    Dictionary<FieldInfo, object> saved;
                    object handlers;
                    // If nothing was saved for this field, the current value is left as it is.
                    if (fieldInfo != null && savedEvents.TryGetValue(ctrl, out saved) && saved.TryGetValue(fieldInfo, out handlers))
                    {
                        fieldInfo.SetValue(ctrl, handlers);
                    }
                }
                catch { }
            }
        }
    }

    
}
