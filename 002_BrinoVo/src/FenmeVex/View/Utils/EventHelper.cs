/*
 * Detaches every handler from events declared on the object's own runtime type by setting their
 * backing delegate fields to null through reflection.
 */
using System;
using System.Reflection;

namespace FenmeVex.View.Utils
{
    public static class EventHelper
    {
        /// <summary>
        /// 去掉对象自身类型声明的所有事件上挂的处理函数（几个页面共用一个 WebBrowserOverlay，换页时先清掉上一页挂的回调）
        /// </summary>
        public static void RemoveAllEventHandlers(object target)
        {
            if (target == null)
            {
                return;
            }
            Type type = target.GetType();
            foreach (EventInfo ev in type.GetEvents(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only events that store handlers in a private field with the event's name are
                // cleared. Events with custom accessors, and events declared on base classes, keep
                // their handlers. A null target does nothing.
                FieldInfo field = type.GetField(ev.Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null && typeof(Delegate).IsAssignableFrom(field.FieldType))
                {
                    field.SetValue(target, null);
                }
            }
        }
    }
}
