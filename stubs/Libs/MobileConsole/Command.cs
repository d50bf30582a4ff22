// Stand-in for the MobileConsole in-game debug console: the Command base class, the attribute that
// names a command, and CommandRunner.Run(name, var=value...) (stand-in, used by the host) which sets
// the command's variables and runs it the way the console's fields and button do.
using System;
using System.Reflection;
using UnityEngine;

namespace MobileConsole
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ExecutableCommandAttribute : Attribute
    {
        public string name;
    }

    public abstract class Command
    {
        public virtual void InitDefaultVariableValue()
        {
        }

        public virtual void OnVariableValueLoaded()
        {
        }

        public virtual void OnValueChanged(string varName)
        {
        }

        public abstract void Execute();
    }

    public static class CommandRunner
    {
        /// <summary>
        /// Creates the Command subclass whose ExecutableCommand name is the given name (searching the
        /// loaded assemblies), initialises its variables, sets those given as "field=value" as the
        /// console's fields do, and executes it. False when none has it.
        /// </summary>
        public static bool Run(string name, params string[] variables)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types;
                }
                foreach (Type type in types)
                {
                    if (type == null || type.IsAbstract || !typeof(Command).IsAssignableFrom(type))
                    {
                        continue;
                    }
                    ExecutableCommandAttribute attribute = type.GetCustomAttribute<ExecutableCommandAttribute>();
                    if (attribute == null || attribute.name != name)
                    {
                        continue;
                    }
                    Command command = (Command)Activator.CreateInstance(type);
                    command.InitDefaultVariableValue();
                    command.OnVariableValueLoaded();
                    foreach (string variable in variables)
                    {
                        string[] pair = variable.Split('=', 2);
                        FieldInfo field = type.GetField(pair[0]);
                        field.SetValue(command, Convert.ChangeType(pair[1], field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                        command.OnValueChanged(pair[0]);
                    }
                    Debug.Log("MobileConsole: execute " + name);
                    command.Execute();
                    return true;
                }
            }
            Debug.LogWarning("MobileConsole: no command named " + name);
            return false;
        }
    }
}
