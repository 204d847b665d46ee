// Stand-in for Scaleform (Autodesk Scaleform for Unity): the Flash movie calling the game (not a Scaleform type). The
// start delivers a typed line `flash <Method> [args...]` through Call; the movie's registration callback goes the
// same way. Each call reaches a public instance method of the live movie by name, as ExternalInterface calls do; an
// argument written {name=value,...} is a Flash object with those members.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Scaleform.GFx;
using UnityEngine;

namespace Scaleform.StandIn
{
    public static class FlashInput
    {
        private const string RegisterCallback = "OnRegisterSWFCallback";

        /// <summary>
        /// Calls the public instance method of that name on the current movie (the most recently created one not
        /// destroyed), each string converted to its parameter's type; a Value parameter gets a new Value holding the
        /// string. False, with the reason printed, when there is no movie, no such method or an argument that does
        /// not convert. An exception thrown by the method is printed as Unity prints it.
        /// </summary>
        public static bool Call(string method, string[] args)
        {
            if (args == null) args = new string[0];
            Movie movie = Movie.Current;
            if (movie == null)
            {
                Debug.LogError("flash " + method + ": no movie is loaded");
                return false;
            }
            MethodInfo[] candidates = movie.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == method && !m.IsGenericMethodDefinition).ToArray();
            if (candidates.Length == 0)
            {
                Debug.LogError("flash " + method + ": the movie '" + movie.Name + "' (" + movie.GetType().Name + ") has no public method " + method);
                return false;
            }
            string reason = null;
            foreach (MethodInfo candidate in candidates.OrderBy(m => m.GetParameters().Length == args.Length ? 0 : 1))
            {
                object[] values;
                string why = Convert(movie, candidate, args, out values);
                if (why != null)
                {
                    reason = reason ?? why;
                    continue;
                }
                Deliver(movie, candidate, values);
                return true;
            }
            Debug.LogError("flash " + method + ": " + reason);
            return false;
        }

        /// <summary>The Flash side registering the movie: OnRegisterSWFCallback(root), if the movie has it.</summary>
        internal static void Register(Movie movie)
        {
            MethodInfo callback = movie.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == RegisterCallback && m.GetParameters().Length == 1
                    && m.GetParameters()[0].ParameterType.IsAssignableFrom(typeof(Value)));
            if (callback != null) Deliver(movie, callback, new object[] { movie.Root });
        }

        private static void Deliver(Movie movie, MethodInfo method, object[] values)
        {
            try
            {
                method.Invoke(movie, values);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        /// <summary>Converts the arguments for those parameters; returns why they do not fit, or null.</summary>
        private static string Convert(Movie movie, MethodInfo method, string[] args, out object[] values)
        {
            values = null;
            ParameterInfo[] parameters = method.GetParameters();
            int required = parameters.Count(p => !p.IsOptional);
            string signature = method.Name + "(" + string.Join(", ", parameters.Select(p => p.ParameterType.Name + " " + p.Name)) + ")";
            if (args.Length < required || args.Length > parameters.Length)
                return signature + " takes " + (required == parameters.Length ? "" : required + " to ") + parameters.Length
                    + " argument(s), given " + args.Length;
            object[] result = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                if (i >= args.Length)
                {
                    result[i] = parameters[i].DefaultValue;
                    continue;
                }
                object value;
                if (!TryConvert(movie, args[i], parameters[i].ParameterType, out value))
                    return "argument " + (i + 1) + " '" + args[i] + "' is not a " + parameters[i].ParameterType.Name + " for " + signature;
                result[i] = value;
            }
            values = result;
            return null;
        }

        /// <summary>
        /// A Flash object written {name=value,name=value}: its members hold true/false as booleans, numbers as numbers
        /// and anything else as text; a dotted name (bar0.itemID) is a member of a member.
        /// </summary>
        private static Value FlashObject(Movie movie, string text)
        {
            Value obj = new Value(null, null, movie.GetID());
            foreach (string pair in text.Substring(1, text.Length - 2).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = (eq < 0 ? pair : pair.Substring(0, eq)).Trim();
                Value owner = obj;
                for (int dot = name.IndexOf('.'); dot >= 0; dot = name.IndexOf('.'))
                {
                    owner = owner.GetMember(name.Substring(0, dot));
                    name = name.Substring(dot + 1);
                }
                string data = eq < 0 ? string.Empty : pair.Substring(eq + 1).Trim();
                bool flag;
                double number;
                if (bool.TryParse(data, out flag)) owner.SetMemberData(name, flag);
                else if (double.TryParse(data, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) owner.SetMemberData(name, number);
                else owner.SetMemberData(name, data);
            }
            return obj;
        }

        private static bool TryConvert(Movie movie, string text, Type type, out object value)
        {
            value = null;
            if (type == typeof(string) || type == typeof(object))
            {
                value = text;
                return true;
            }
            if (type == typeof(Value))
            {
                value = text.StartsWith("{") && text.EndsWith("}") ? FlashObject(movie, text) : new Value(null, text, movie.GetID());
                return true;
            }
            if (type == typeof(bool))
            {
                bool flag;
                if (!bool.TryParse(text, out flag)) return false;
                value = flag;
                return true;
            }
            if (type.IsEnum)
            {
                object parsed;
                if (!Enum.TryParse(type, text, true, out parsed)) return false;
                value = parsed;
                return true;
            }
            if (typeof(IConvertible).IsAssignableFrom(type))
            {
                try
                {
                    value = System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                    return true;
                }
                catch (FormatException)
                {
                    return false;
                }
                catch (OverflowException)
                {
                    return false;
                }
            }
            return false;
        }
    }
}
