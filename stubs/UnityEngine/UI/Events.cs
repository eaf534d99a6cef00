// Stand-in for UnityEngine.Events (Unity engine, not available here): UnityEvent with persistent (copied by Instantiate) and runtime listeners.
using System.Collections.Generic;
using System.Reflection;
using Object = UnityEngine.Object;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [System.Serializable]
    public abstract class UnityEventBase
    {
        [System.Serializable]
        public class PersistentCall
        {
            public Object target;
            public string methodName;
            public object argument;
        }

        private List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [System.NonSerialized]
        private List<System.Delegate> runtimeCalls;

        // Host-facing: what a scene saves for a UI event (target's method by name, with an optional fixed argument).
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        public void RemoveAllListeners()
        {
            runtimeCalls = null;
        }

        protected void AddCall(System.Delegate call)
        {
            if (runtimeCalls == null)
                runtimeCalls = new List<System.Delegate>();
            runtimeCalls.Add(call);
        }

        // Runs the persistent calls, then hands out the runtime ones for the caller to run.
        protected System.Delegate[] InvokePersistent(object[] args)
        {
            foreach (PersistentCall call in persistentCalls.ToArray())
            {
                if (call.target == null)
                    continue;
                object[] a = call.argument != null ? new object[] { call.argument } : args;
                MethodInfo method = FindMethod(call.target.GetType(), call.methodName, a);
                if (method == null && call.argument == null)
                    method = FindMethod(call.target.GetType(), call.methodName, a = new object[0]);
                if (method == null)
                    throw new System.MissingMethodException(call.target.GetType().Name, call.methodName);
                method.Invoke(method.IsStatic ? null : call.target, BindingFlags.DoNotWrapExceptions, null, a, null);
            }
            return runtimeCalls == null ? new System.Delegate[0] : runtimeCalls.ToArray();
        }

        private static MethodInfo FindMethod(System.Type type, string name, object[] args)
        {
            for (; type != null; type = type.BaseType)
            {
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] p = m.GetParameters();
                    if (m.Name != name || p.Length != args.Length)
                        continue;
                    bool fits = true;
                    for (int i = 0; i < p.Length; i++)
                        fits &= args[i] == null ? !p[i].ParameterType.IsValueType : p[i].ParameterType.IsInstanceOfType(args[i]);
                    if (fits)
                        return m;
                }
            }
            return null;
        }
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in InvokePersistent(new object[0]))
                call();
        }
    }

    [System.Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in InvokePersistent(new object[] { arg0 }))
                call(arg0);
        }
    }
}
