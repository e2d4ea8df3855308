using System;
using System.Collections;
using System.Xml;
using AxShockwaveFlashObjects;


namespace AxShockwaveFlashObjects
{
    /// <summary>
    /// Payload of a FlashCall event: the raw XML request from the movie, which _OnFlashCall decodes
    /// with DeserializeCall.
    /// </summary>
    public class _IShockwaveFlashEvents_FlashCallEvent
    {
        public string request;
        public _IShockwaveFlashEvents_FlashCallEvent(string request)
        {
            this.request = request;
        }
    }
    public class _IShockwaveFlashEvents_FSCommandEvent
    {
        public string command;
        public string args;
        public _IShockwaveFlashEvents_FSCommandEvent(string command, string args)
        {
            this.command = command;
            this.args = args;
        }
    }
    public class _IShockwaveFlashEvents_OnProgressEvent
    {
        public int percentDone;
        public _IShockwaveFlashEvents_OnProgressEvent(int percentDone)
        {
            this.percentDone = percentDone;
        }
    }
    public class _IShockwaveFlashEvents_OnReadyStateChangeEvent
    {
        public int newState;
        public _IShockwaveFlashEvents_OnReadyStateChangeEvent(int newState)
        {
            this.newState = newState;
        }
    }

	/// <summary>
	/// Sink for the control's COM events. Each callback wraps its arguments in the matching event
	/// object and forwards it through the parent's Raise methods, so handlers attached to the
	/// parent control receive it.
	/// </summary>
	public class AxShockwaveFlashEventMulticaster : ShockwaveFlashObjects._IShockwaveFlashEvents
	{
		private AxShockwaveFlash parent;
		public AxShockwaveFlashEventMulticaster(AxShockwaveFlash parent)
		{
			this.parent = parent;
		}
		public virtual void FlashCall(string request)
		{
			_IShockwaveFlashEvents_FlashCallEvent e = new _IShockwaveFlashEvents_FlashCallEvent(request);
			parent.RaiseOnFlashCall(this.parent, e);
		}
		public virtual void FSCommand(string command, string args)
		{
			_IShockwaveFlashEvents_FSCommandEvent e = new _IShockwaveFlashEvents_FSCommandEvent(command, args);
			parent.RaiseOnFSCommand(this.parent, e);
		}
		public virtual void OnProgress(int percentDone)
		{
			_IShockwaveFlashEvents_OnProgressEvent e = new _IShockwaveFlashEvents_OnProgressEvent(percentDone);
			parent.RaiseOnOnProgress(parent, e);
		}
		public virtual void OnReadyStateChange(int newState)
		{
			_IShockwaveFlashEvents_OnReadyStateChangeEvent e = new _IShockwaveFlashEvents_OnReadyStateChangeEvent(newState);
			parent.RaiseOnOnReadyStateChange(parent, e);
		}
	}
}
namespace EIFlash
{
    #region Exceptions

    /// <summary>
    /// representa el hecho de querer serializar un tipo no soportado
    /// </summary>
    public class EISerializationException : Exception 
    {
        /// <summary>
        /// Fixed text, so the exception never says which type was rejected.
        /// </summary>
        public override string Message { get { return "Unsupported Serialization Type."; } }
    }
    /// <summary>
    /// representa el hecho de querer deserializar un tipo no soportado
    /// </summary>
    public class EIDeserializationException : Exception
    {
        public override string Message { get { return "Unsupported Deserialization Type."; } }
    }

    #endregion

    /// <summary>
    /// A decoded incoming call: the function name plus its arguments in request order.
    /// </summary>
    public struct EICallInfo
    {
        public string Name;
        public object[] Args;

        public EICallInfo(string name, object[] args) { Name = name; Args = args; }
    }
    /// <summary>
    /// descripcion del protocolo
    /// 
    /// todo lo que se convierte a string es xml
    /// cubriendo xml<-os of [ [os], os, os, [os], [[os], [os],...]]
    /// 
    /// transferencia de valor es ese xml metido en el valor de retorno del actionscript
    /// transferencia de comando es ese xml como una action en un frame del swf
    /// 
    /// cada campo del arreglo se convierte en un nodo <property> con un atributo id que apunta al indice en el array
    /// 
    /// los tipos nativos son representados por su nombre. Los valores de los tipos nativos son represenatados en su forma de string
    /// null, undefined, true, false
    /// 
    /// estructuras
    /// 
    /// <object>
    ///     <property id="prop1">... cualquier valor ..</property>
    ///     <property id="otra_prop">...</property>
    /// </object>
    /// 
    /// <array>
    ///     <property id="0">...</property>
    ///     <property id="1">...</property>
    /// </array>
    /// 
    /// </summary>
    public class EIDataSerializer
    {
        XmlDocument xmlDocData;

        /// <summary>
        /// Types written as &lt;number&gt;. The match is on the exact runtime type, so float, byte
        /// and sbyte are not in this list and end in EISerializationException.
        /// </summary>
        private static Type[] _TypeNumbers =
            new Type[] { typeof(short), typeof(int), typeof(long),
                         typeof(ushort), typeof(uint), typeof(ulong),
                         typeof(double), typeof(decimal) };
        
        public EIDataSerializer()
        {
        }

        #region serializacion
        
        void packNumber(System.Xml.XmlNode p, object x)
        {
            XmlNode n = p.AppendChild(xmlDocData.CreateElement("number"));
            n.AppendChild(xmlDocData.CreateTextNode(System.Convert.ToString(x, System.Globalization.CultureInfo.InvariantCulture)));
        }

        void packString(System.Xml.XmlNode p, string x)
        {
            XmlNode n = p.AppendChild( xmlDocData.CreateElement("string") );
            n.AppendChild(xmlDocData.CreateTextNode(x));
        }
   
        void packNull(System.Xml.XmlNode p)
        {
            p.AppendChild(xmlDocData.CreateElement("null"));
        }

        void packBool(System.Xml.XmlNode p, bool x)
        {
            if (x)
                p.AppendChild( xmlDocData.CreateElement("true") );
            else
                p.AppendChild( xmlDocData.CreateElement("false") );
        }
 
        /// <summary>
        /// Each key becomes an id through ToString(). If two keys have the same string form,
        /// unpackObject keeps only the later value.
        /// </summary>
        void packDictionary(System.Xml.XmlNode p, System.Collections.IDictionary x)
        {
            XmlNode nn = p.AppendChild(xmlDocData.CreateElement("object"));
            foreach (object k in x.Keys)
            {
                XmlNode f = nn.AppendChild(xmlDocData.CreateElement("property"));
                f.Attributes.Append(xmlDocData.CreateAttribute("id")).Value = k.ToString();
                packData(f, x[k]);
            }
        }

        /// <summary>
        /// The ids are zero-based indices. unpackArray ignores them and relies on child order
        /// instead.
        /// </summary>
        void packList(System.Xml.XmlNode p, System.Collections.IList x)
        {
            XmlNode nn = p.AppendChild(xmlDocData.CreateElement("array"));
            for (int i = 0; i < x.Count; i++)
            {
                XmlNode n = nn.AppendChild( xmlDocData.CreateElement("property") );
                n.Attributes.Append(xmlDocData.CreateAttribute("id")).Value = i.ToString();
                packData(n, x[i]);
            }
        }

        /// <summary>
        /// Checks run in a set order. null comes first because GetType needs an instance. IList is
        /// tested before IDictionary, so a type that implements both is written as an array.
        /// </summary>
        void packData(System.Xml.XmlNode p, object x)
        {
            if (x == null)
            {
                packNull(p);
                return;
            }
            Type t = x.GetType();
            if (Array.IndexOf<Type>(_TypeNumbers, t) > -1) {
                packNumber(p, x);
                return;
            }
            if (t == typeof(string))
            {
                packString(p, (string)x);
                return;
            }
            if (t == typeof(bool))
            {
                packBool(p, (bool)x);
                return;
            }
            if (x is IList)
            {
                packList(p, (IList)x);
                return;
            }
            if (x is IDictionary)
            {
                packDictionary(p, (IDictionary)x);
                return;
            }
            // por descarte
            throw new EISerializationException();
        }
        #endregion

        #region deserializacion

        /// <summary>
        /// Whole numbers in the int range come back as int, e.g. "42" gives 42. "1.5" fails the int
        /// parse with FormatException, and "3000000000" with OverflowException, and both come back
        /// as double, read with a point whatever the culture. Text that neither parse accepts
        /// yields NaN.
        /// </summary>
        object unpackNumber(XmlNode p)
        {
            try {
                return System.Convert.ToInt32(p.FirstChild.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (FormatException) {}
            catch (OverflowException) {}
            try {
                return System.Convert.ToDouble(p.FirstChild.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (FormatException) {}
            return double.NaN;
        }

        string unpackString(XmlNode p)
        {
            return p.InnerText;
        }

        bool unpackTrue()
        {
            return true;
        }

        bool unpackFalse()
        {
            return false;
        }

        object unpackNull()
        {
            return null;
        }

        /// <summary>
        /// undefined and null both become null, so the two cannot be told apart on the .NET side.
        /// </summary>
        object unpackUndefined()
        {
            return null;
        }

        /// <summary>
        /// Keys are the id attribute strings, and each property's first child holds its value.
        /// </summary>
        Hashtable unpackObject(XmlNode p)
        {
            Hashtable h = new Hashtable();
            foreach (XmlNode xn in p.ChildNodes)
                h[xn.Attributes["id"].Value] = unpackData(xn.FirstChild);
            return h;
        }

        /// <summary>
        /// Element order, not the id attribute, decides each value's position.
        /// </summary>
        ArrayList unpackArray(XmlNode p)
        {
            ArrayList a = new ArrayList();
            foreach (XmlNode xn in p.ChildNodes)
                a.Add(unpackData(xn.FirstChild));
            return a;
        }

        /// <summary>
        /// Dispatches on the element name. Any other name throws EIDeserializationException.
        /// </summary>
        object unpackData(XmlNode p)
        {
            switch (p.Name)
            {
                case "number": return unpackNumber(p);
                case "string": return unpackString(p);
                case "true": return unpackTrue();
                case "false": return unpackFalse();
                case "null": return unpackNull();
                case "undefined": return unpackUndefined();
                case "object": return unpackObject(p);
                case "array": return unpackArray(p);
            }
            throw new EIDeserializationException();
        }
        #endregion

        /// <summary>
        /// The value becomes the document root, so the result is that single element, e.g. true
        /// gives "&lt;true /&gt;".
        /// </summary>
        public string SerializeReturn(object v)
        {
            xmlDocData = new XmlDocument();
            packData(xmlDocData, v);
            return xmlDocData.DocumentElement.OuterXml;
        }

        public string SerializeCall(string name,object[] args) 
        {
            xmlDocData = new XmlDocument();
            XmlNode xmlNode = xmlDocData.AppendChild(xmlDocData.CreateElement("invoke"));
            XmlAttribute xstr = xmlNode.Attributes.Append(xmlDocData.CreateAttribute("name"));
            xstr.Value = name;
            xstr = xmlNode.Attributes.Append(xmlDocData.CreateAttribute("returntype"));
            xstr.Value = "xml";
            XmlNode xmlNargs = xmlDocData.CreateElement("arguments");
            foreach (object x in args)
                packData(xmlNargs, x);
            xmlNode.AppendChild(xmlNargs);
            return xmlDocData.DocumentElement.OuterXml;
        }

        public object DeserializeReturn(string s)
        {
            xmlDocData = new XmlDocument();
            xmlDocData.LoadXml(s);
            return unpackData(xmlDocData.DocumentElement);
        }

        /// <summary>
        /// The root's first child must be the arguments element. Argument order is kept.
        /// </summary>
        public EICallInfo DeserializeCall(string s)
        {
            xmlDocData = new XmlDocument();
            xmlDocData.LoadXml(s);
            XmlNode x = xmlDocData.DocumentElement;
            string name = x.Attributes["name"].Value;
            x = x.FirstChild;
            object[] args = new object[x.ChildNodes.Count];
            for (int i = 0; i < x.ChildNodes.Count; i++)
                args[i] = unpackData(x.ChildNodes[i]);
            return new EICallInfo(name, args);
        }
    }


    /// <summary>
    /// Flash control that exchanges calls and return values with the movie as XML. One serializer
    /// serves every call, and each method replaces its document, so calls must not overlap.
    /// </summary>
    public class AxShockwaveFlashEx : AxShockwaveFlashObjects.AxShockwaveFlash
    {
        private EIDataSerializer szr;
        private Hashtable callbackReg;

        public AxShockwaveFlashEx()
        {
            szr = new EIDataSerializer();
            callbackReg = new Hashtable();
            // me registro en el evento FlashCall, delegacion metodo _OnFlashCall
            this.FlashCall += new AxShockwaveFlashObjects._IShockwaveFlashEvents_FlashCallEventHandler(_OnFlashCall);
        }

        /// <summary>
        /// de forma similar a CallFunction llama a una funcion de actionscript con nombre "name" y argumentos "args".
        /// El rango de argumentos soportados es mayor, acepta todos los datatypes y objetos de actionscript, incluyendo arrays.
        /// La deserializacion que evita que se explote el string xml es automatica y el valor es retornado en un object, depende 
        /// del actionscript su representacion real
        /// </summary>
        public object CallFlash(string name, object[] args)
        {
            // The reply is decoded as well, so the ActionScript function must return XML in this
            // protocol.
            return szr.DeserializeReturn(CallFunction(szr.SerializeCall(name, args)));
        }

        /// <summary>
        /// Same as CallFlash, but the arguments can be given inline.
        /// </summary>
        public object CallFlashEx(string name, params object[] args)
        {
            return szr.DeserializeReturn(CallFunction(szr.SerializeCall(name, args)));
        }

        /// <summary>
        /// Hashtable.Add throws ArgumentException if the name is already registered.
        /// </summary>
        public void RegisterCallback(string name,Delegate method)
        {
            callbackReg.Add(name, method);
        }

        private void _OnFlashCall(object sender, AxShockwaveFlashObjects._IShockwaveFlashEvents_FlashCallEvent e)
        {
            // deserializamos la llamada
            EICallInfo ci = szr.DeserializeCall(e.request);
            // When no callback is registered under the name, no return value is set.
            if (callbackReg.Contains(ci.Name))
            {
                // DynamicInvoke matches arguments by position. The delegate's parameters must
                // accept what the deserializer yields: int or double, string, bool, null,
                // Hashtable or ArrayList.
                object ret = ((System.Delegate)callbackReg[ci.Name]).DynamicInvoke(ci.Args);
                SetReturnValue( szr.SerializeReturn(ret) );
            }
        }
    }
}
