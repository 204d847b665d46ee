// Stand-in for Scaleform (Autodesk Scaleform for Unity): Scaleform.GFx.Value, a value or display object on the Flash
// side. It keeps what is set on it: members (GetMember hands back the same Value for the same name, remembering its
// path), text and display info. Each Invoke prints `flash> <name>(<args>)`; no Flash code runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Scaleform.GFx
{
    public class Value
    {
        private readonly string m_Path;
        private readonly Dictionary<string, Value> m_Members = new Dictionary<string, Value>();
        private object m_Data;
        private SFDisplayInfo m_DisplayInfo;

        /// <summary>A value at that path of a movie, holding data (a string, number or bool; null for an object or undefined).</summary>
        internal Value(string path, object data, int movieId)
        {
            m_Path = path;
            m_Data = data;
            MovieId = movieId;
        }

        /// <summary>The id of the movie this value belongs to (Movie.GetID()).</summary>
        public int MovieId { get; private set; }

        /// <summary>The member of that name; the same Value each time it is asked for.</summary>
        public Value GetMember(string name)
        {
            Value member;
            if (!m_Members.TryGetValue(name, out member))
            {
                member = new Value(m_Path == null ? name : m_Path + "." + name, null, MovieId);
                m_Members[name] = member;
            }
            return member;
        }

        /// <summary>Gives the member of that name this data (the Flash object a typed flash line describes).</summary>
        internal void SetMemberData(string name, object data)
        {
            GetMember(name).m_Data = data;
        }

        /// <summary>The value as a string; an undefined value gives the empty string.</summary>
        public string GetString()
        {
            return m_Data == null ? string.Empty : Format(m_Data);
        }

        /// <summary>The value as an unsigned integer; a value that is not a number gives 0.</summary>
        public uint GetUInt()
        {
            if (m_Data == null || m_Data is bool) return m_Data is bool && (bool)m_Data ? 1u : 0u;
            double number;
            if (m_Data is string)
            {
                if (!double.TryParse((string)m_Data, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) return 0u;
            }
            else
            {
                number = Convert.ToDouble(m_Data, CultureInfo.InvariantCulture);
            }
            return double.IsNaN(number) || number <= 0 ? 0u : number >= uint.MaxValue ? uint.MaxValue : (uint)number;
        }

        /// <summary>The value as ActionScript converts it to Boolean: a non-empty string, a non-zero number, true.</summary>
        public bool GetBool()
        {
            if (m_Data == null) return false;
            if (m_Data is bool) return (bool)m_Data;
            if (m_Data is string) return ((string)m_Data).Length > 0;
            double number = Convert.ToDouble(m_Data, CultureInfo.InvariantCulture);
            return number != 0 && !double.IsNaN(number);
        }

        /// <summary>Sets the text of this text field (kept as its "text" member).</summary>
        public void SetText(string text)
        {
            GetMember("text").m_Data = text;
        }

        public SFDisplayInfo GetDisplayInfo()
        {
            return m_DisplayInfo;
        }

        public void SetDisplayInfo(SFDisplayInfo info)
        {
            m_DisplayInfo = info;
        }

        /// <summary>Calls the ActionScript function of that name on this object: prints `flash> name(args)`.</summary>
        public void Invoke(string name, params object[] args)
        {
            string text = args == null ? string.Empty : string.Join(", ", args.Select(Format));
            Debug.Log("flash> " + name + "(" + text + ")");
        }

        public static explicit operator bool(Value value)
        {
            return value != null && value.GetBool();
        }

        public static explicit operator string(Value value)
        {
            return value == null ? null : value.GetString();
        }

        /// <summary>The data it holds, or its path when it holds none.</summary>
        public override string ToString()
        {
            return m_Data == null ? m_Path ?? string.Empty : Format(m_Data);
        }

        /// <summary>An argument as Flash receives it: strings as they are, booleans as true/false, numbers invariant.</summary>
        internal static string Format(object arg)
        {
            if (arg == null) return "null";
            if (arg is string) return (string)arg;
            if (arg is bool) return (bool)arg ? "true" : "false";
            IFormattable formattable = arg as IFormattable;
            return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : arg.ToString();
        }
    }
}
