using System.Reflection;

namespace Service.Tests
{
    /// <summary>
    /// An implementation of interface T whose methods answer from the given functions by name, and with the
    /// return type's default otherwise.
    /// </summary>
    public class Fake<T> : DispatchProxy where T : class
    {
        private Dictionary<string, Func<object[], object>> mAnswers;

        public static T Create(Dictionary<string, Func<object[], object>> answers)
        {
            var proxy = DispatchProxy.Create<T, Fake<T>>();
            ((Fake<T>)(object)proxy).mAnswers = answers;
            return proxy;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            if (mAnswers.TryGetValue(targetMethod.Name, out var answer))
            {
                return answer(args);
            }
            return targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void) ? Activator.CreateInstance(targetMethod.ReturnType) : null;
        }
    }
}
