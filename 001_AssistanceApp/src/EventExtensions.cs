/*
 * Helpers for raising events only when they have handlers. Invoke wraps a value in EventArgs<T>
 * before calling, and TryInvoke reports whether any handler ran.
 */
using Newtonsoft.Json;
using System;
using Newtonsoft.Json.Linq;

namespace AssistanceApp {
    public static class EventExtensions {
        public static void Invoke<T>(this EventHandler<EventArgs<T>> handler, object sender, T value) {
            var temp = handler;
            if (temp != null) {
                temp(sender, new EventArgs<T>(value));
            }
        }
        /// <summary>
        /// Returns false and calls nothing when the event has no handlers.
        /// </summary>
        public static bool TryInvoke<T>(this EventHandler<T> handler, object sender, T args)
          where T : EventArgs {
            var temp = handler;
            if (temp != null) {
                temp(sender, args);
                return true;
            }
            return false;
        }
    }
}
