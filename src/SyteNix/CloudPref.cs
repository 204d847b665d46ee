/*
 * Pairs a key string with a data type and prints them as one braced text.
 */
namespace SyteNix
{
    public class CloudPref
    {
        public string m_Key;
        public System.Type m_DataType;

        public override string ToString()
        {
            // Doubled braces print literally, so key "vol" with Int32 gives {vol:Int32}; a null
            // m_DataType throws.
            return string.Format("{{{0}:{1}}}",m_Key, m_DataType.Name);
            
        }
        
    }
}
