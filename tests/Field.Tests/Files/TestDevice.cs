using System;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms;

namespace Field.Tests.Files
{
	/// <summary>
	/// A device service of the platform head (IAppUtils, IFileSystem, ...) for a test: every
	/// member answers its type's default unless the test gives an answer for it by name.
	/// </summary>
	public class TestDevice : DispatchProxy
	{
		public Dictionary<string, Func<object[], object>> Answers = new Dictionary<string, Func<object[], object>>();

		public static TestDevice Register<T>() where T : class => Register<T>(new List<Action>());

		public static TestDevice Register<T>(List<Action> restore) where T : class
		{
			var service = Create<T, TestDevice>();
			Use(service, restore);
			return (TestDevice)(object)service;
		}

		/// <summary>
		/// Registers the service for this test; restore puts back the one other tests registered.
		/// </summary>
		public static void Use<T>(T service, List<Action> restore) where T : class
		{
			var previous = DependencyService.Get<T>();
			DependencyService.RegisterSingleton(service);
			if (previous != null)
				restore.Add(() => DependencyService.RegisterSingleton(previous));
		}

		protected override object Invoke(MethodInfo method, object[] args)
		{
			var name = method.Name.StartsWith("get_") ? method.Name.Substring(4) : method.Name;
			if (Answers.TryGetValue(name, out var answer))
				return answer(args);
			var type = method.ReturnType;
			return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
		}
	}
}
