/*
 * Typed SOAP clients for four web service bindings, one per namespace, each built on
 * SoapHttpClientProtocol. A caller creates a client, assigns its Url and fills GrooveHeaderValue,
 * then calls either a synchronous method or a Begin/End pair. The framework serializes the header
 * and arguments into a document-literal, wrapped envelope, posts it, and turns the response into
 * an object array whose first element each method casts to its declared return type. Every header
 * binding is InOut, so the header field is rewritten from the response and a client instance
 * carries header state from one call to the next. Each namespace declares its own GrooveHeader
 * with the same fields. The data classes are plain public-field types whose XML form is set by
 * serialization attributes.
 */
namespace Groove.GrooveAccounts {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    /// <summary>
    /// Client for the accounts binding. DebuggerStepThrough makes the debugger step over these
    /// members, and DesignerCategory code keeps designers from opening the class as a component
    /// design surface. Invoke and BeginInvoke find the SOAP action, namespaces and header binding
    /// through the method name string, so each string must equal the name of a method that carries
    /// those attributes.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="GrooveAccountsBinding", Namespace="http://webservices.groove.net/wsdl/1.0/GrooveAccounts.wsdl")]
    public class GrooveAccounts : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Read by the framework when it builds each attributed request, and written back from the
        /// response header because the direction is InOut. Concurrent calls on one instance all
        /// read and write this same field.
        /// </summary>
        public GrooveHeader GrooveHeaderValue;
        
        public GrooveAccounts() {
            // Requests go to this default address until the caller assigns Url, so the real
            // endpoint has to be set before the first call.
            this.Url = "http://tempuri.org";
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("GrooveHeaderValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservices.groove.net/Groove/1.0/Accounts#Read", RequestNamespace="http://webservices.groove.net/Groove/1.0/Accounts/", ResponseNamespace="http://webservices.groove.net/Groove/1.0/Accounts/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Account[] Read() {
            // Invoke sends an empty wrapper element because there are no arguments. It throws a
            // SoapException on a SOAP fault and returns the out values with the return value
            // first.
            object[] results = this.Invoke("Read", new object[0]);
            // A cast lets null through, so a response without the array element yields null rather
            // than an empty array. A result of another type throws InvalidCastException.
            return ((Account[])(results[0]));
        }

        /// <summary>
        /// Starts the same Read call without blocking. The callback runs when the call completes,
        /// and asyncState comes back through the returned IAsyncResult.
        /// </summary>
        public System.IAsyncResult BeginRead(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Read", new object[0], callback, asyncState);
        }
        
        /// <summary>
        /// Expects the IAsyncResult that BeginRead returned on this same instance. EndInvoke waits
        /// if the call is still running and rethrows any failure it hit.
        /// </summary>
        public Account[] EndRead(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Account[])(results[0]));
        }
    }
    
    /// <summary>
    /// Serialized as a root element in the Core namespace. Each namespace here declares an
    /// identical class, but they are distinct CLR types, so a header built for one client must be
    /// copied field by field to be used on another.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservices.groove.net/Groove/1.0/Core/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://webservices.groove.net/Groove/1.0/Core/", IsNullable=false)]
    public class GrooveHeader : System.Web.Services.Protocols.SoapHeader {
        
        public string GrooveTargetName;
        
        public string TargetURL;
        
        /// <summary>
        /// An int is a value type, so it is always written, and an unset header sends 0.
        /// </summary>
        public int TimeToLive;
        
        public string GrooveIdentityURL;
        
        public string GrooveNonce;
    }
    
    /// <summary>
    /// Item type of Account.Identities. Fields marked anyURI stay plain strings: XmlSerializer
    /// writes them as xs:anyURI without parsing them into Uri.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservices.groove.net/Groove/1.0/Accounts/")]
    public class Identity {
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string URI;
        
        public string Name;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string Spaces;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservices.groove.net/Groove/1.0/Accounts/")]
    public class Account {
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string URI;
        
        public string Name;
        
        /// <summary>
        /// With IsNullable false, items are written as plain elements and never as nil.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Identity[] Identities;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string Contacts;
    }
}
namespace Groove.GrooveDiscussion {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    /// <summary>
    /// Client for the discussion binding, with create, list, read, update and delete of entries.
    /// Create and UpdateEntry send a DiscussionEntry as their single argument. Read, ReadEntry and
    /// DeleteEntry send an empty body, so only the header goes with them.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="GrooveDiscussionBinding", Namespace="http://webservices.groove.net/wsdl/1.0/GrooveDiscussion.wsdl")]
    public class GrooveDiscussion : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Works the same as the other clients' header field: it is sent on every attributed call
        /// and replaced from each response.
        /// </summary>
        public GrooveHeader GrooveHeaderValue;
        
        public GrooveDiscussion() {
            // This default has a different form from the other clients' defaults, and like them it
            // has to be replaced through Url before use.
            this.Url = "http://www.tempuri.org/";
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("GrooveHeaderValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservices.groove.net/Groove/1.0/Discussion#Create", RequestNamespace="http://webservices.groove.net/Groove/1.0/Discussion/", ResponseNamespace="http://webservices.groove.net/Groove/1.0/Discussion/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string Create(DiscussionEntry DiscussionEntry) {
            // The entry becomes the one child of the wrapper element, and the returned string is
            // read as xs:anyURI.
            object[] results = this.Invoke("Create", new object[] {
                        DiscussionEntry});
            return ((string)(results[0]));
        }
        	
		public System.IAsyncResult BeginCreate(DiscussionEntry DiscussionEntry, System.AsyncCallback callback, object asyncState) {
			// The argument array must match Create's parameter list in count and order, because
			// BeginInvoke maps it onto that method's signature.
			return this.BeginInvoke("Create", new object[] {
						DiscussionEntry}, callback, asyncState);
		}
		
        /// <summary>
        /// Expects the IAsyncResult from BeginCreate on this instance, and rethrows any failure
        /// from the call.
        /// </summary>
        public string EndCreate(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("GrooveHeaderValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservices.groove.net/Groove/1.0/Discussion#Read", RequestNamespace="http://webservices.groove.net/Groove/1.0/Discussion/", ResponseNamespace="http://webservices.groove.net/Groove/1.0/Discussion/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public DiscussionEntry[] Read() {
            // Same pattern as the other Read methods: results[0] is cast to an entry array, and an
            // absent element gives null.
            object[] results = this.Invoke("Read", new object[0]);
            return ((DiscussionEntry[])(results[0]));
        }

        public System.IAsyncResult BeginRead(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Read", new object[0], callback, asyncState);
        }
        
        public DiscussionEntry[] EndRead(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((DiscussionEntry[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("GrooveHeaderValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservices.groove.net/Groove/1.0/Discussion#ReadEntry", RequestNamespace="http://webservices.groove.net/Groove/1.0/Discussion/", ResponseNamespace="http://webservices.groove.net/Groove/1.0/Discussion/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DiscussionEntry ReadEntry() {
            // Takes no argument and returns one entry with no array wrapping; a null result passes
            // the cast unchanged.
            object[] results = this.Invoke("ReadEntry", new object[0]);
            return ((DiscussionEntry)(results[0]));
        }

        public System.IAsyncResult BeginReadEntry(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ReadEntry", new object[0], callback, asyncState);
        }
        
        public DiscussionEntry EndReadEntry(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((DiscussionEntry)(results[0]));
        }

        
        [System.Web.Services.Protocols.SoapHeaderAttribute("GrooveHeaderValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservices.groove.net/Groove/1.0/Discussion#UpdateEntry", RequestNamespace="http://webservices.groove.net/Groove/1.0/Discussion/", ResponseNamespace="http://webservices.groove.net/Groove/1.0/Discussion/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateEntry(DiscussionEntry DiscussionEntry) {
            // The method is void, so Invoke's result array is discarded, and failures show up only
            // as exceptions.
            this.Invoke("UpdateEntry", new object[] {
                        DiscussionEntry});
        }
        
        	
		public System.IAsyncResult BeginUpdateEntry(DiscussionEntry DiscussionEntry, System.AsyncCallback callback, object asyncState) {
			// Maps its argument array onto UpdateEntry's signature, so the array order must follow
			// that method.
			return this.BeginInvoke("UpdateEntry", new object[] {
						DiscussionEntry}, callback, asyncState);
		}
		
        public void EndUpdateEntry(System.IAsyncResult asyncResult) {
            // Nothing is returned, but this call is still needed to wait for completion and to see
            // any exception from the update.
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("GrooveHeaderValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservices.groove.net/Groove/1.0/Discussion#DeleteEntry", RequestNamespace="http://webservices.groove.net/Groove/1.0/Discussion/", ResponseNamespace="http://webservices.groove.net/Groove/1.0/Discussion/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteEntry() {
            // Sends an empty body. Nothing beyond the header identifies what the request acts on.
            this.Invoke("DeleteEntry", new object[0]);
        }

        public System.IAsyncResult BeginDeleteEntry(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteEntry", new object[0], callback, asyncState);
        }
        
        public void EndDeleteEntry(System.IAsyncResult asyncResult) {
            // Rethrows any failure from the delete started by BeginDeleteEntry.
            this.EndInvoke(asyncResult);
        }
    }
    
    /// <summary>
    /// Has the same fields and XML namespace as the other GrooveHeader classes, but it is a
    /// separate type.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservices.groove.net/Groove/1.0/Core/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://webservices.groove.net/Groove/1.0/Core/", IsNullable=false)]
    public class GrooveHeader : System.Web.Services.Protocols.SoapHeader {
        
        public string GrooveTargetName;
        
        public string TargetURL;
        
        public int TimeToLive;
        
        public string GrooveIdentityURL;
        
        public string GrooveNonce;
    }
    
    /// <summary>
    /// Used both as input to Create and UpdateEntry and as output of Read and ReadEntry. Every
    /// field is written on send.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservices.groove.net/Groove/1.0/Discussion/")]
    public class DiscussionEntry {
        
        public string ID;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string URI;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string CreatedBy;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string ModifiedBy;
        
        /// <summary>
        /// DateTime is a value type, so Created and Modified are always serialized, using the
        /// default date when they are unset. A response that lacks them leaves that default in
        /// place.
        /// </summary>
        public System.DateTime Created;
        
        public System.DateTime Modified;
        
        /// <summary>
        /// Always serialized as a boolean; an unset field sends false.
        /// </summary>
        public bool Unread;
        
        /// <summary>
        /// A plain string, not typed as anyURI, unlike the URI fields above.
        /// </summary>
        public string ParentID;
        
        public string Subject;
        
        public string Body;
    }
}
namespace Groove.GrooveSpaces {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    /// <summary>
    /// Client for the spaces binding. It offers a single Read call, used synchronously or through
    /// BeginRead and EndRead.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="GrooveSpacesBinding", Namespace="http://webservices.groove.net/wsdl/1.0/GrooveSpaces.wsdl")]
    public class GrooveSpaces : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Written into each request and refreshed from each response, as in the other clients.
        /// </summary>
        public GrooveHeader GrooveHeaderValue;
        
        public GrooveSpaces() {
            // The caller must assign Url before calling, since requests otherwise go to this
            // default.
            this.Url = "http://tempuri.org";
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("GrooveHeaderValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservices.groove.net/Groove/1.0/Spaces#Read", RequestNamespace="http://webservices.groove.net/Groove/1.0/Spaces/", ResponseNamespace="http://webservices.groove.net/Groove/1.0/Spaces/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Space[] Read() {
            // Returns the spaces array from results[0], or null if the response omits it.
            object[] results = this.Invoke("Read", new object[0]);
            return ((Space[])(results[0]));
        }

        public System.IAsyncResult BeginRead(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Read", new object[0], callback, asyncState);
        }
        
        /// <summary>
        /// Expects the IAsyncResult from BeginRead on this instance.
        /// </summary>
        public Space[] EndRead(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Space[])(results[0]));
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservices.groove.net/Groove/1.0/Core/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://webservices.groove.net/Groove/1.0/Core/", IsNullable=false)]
    public class GrooveHeader : System.Web.Services.Protocols.SoapHeader {
        
        public string GrooveTargetName;
        
        public string TargetURL;
        
        public int TimeToLive;
        
        public string GrooveIdentityURL;
        
        public string GrooveNonce;
    }
    
    /// <summary>
    /// Deserialized from the spaces response. The URI-typed fields stay strings.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservices.groove.net/Groove/1.0/Spaces/")]
    public class Space {
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string URI;
        
        public string Name;
        
        public string Description;
        
        public System.DateTime Created;
        
        public System.DateTime Modified;
        
        /// <summary>
        /// A value type, so it is always written and is false when unset.
        /// </summary>
        public bool Local;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string IdentityURL;
        
        /// <summary>
        /// A single URI string rather than a list of tools.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string Tools;
        
        /// <summary>
        /// Each member is written as a URI element in the Core namespace inside the Members
        /// wrapper, typed xs:anyURI, and never as nil.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("URI", Namespace="http://webservices.groove.net/Groove/1.0/Core/", DataType="anyURI", IsNullable=false)]
        public string[] Members;
    }
}
namespace Groove.GrooveTools {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    /// <summary>
    /// Client for the tools binding. Like the spaces client, it exposes only Read, with the same
    /// header and Url handling.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="GrooveToolsBinding", Namespace="http://webservices.groove.net/wsdl/1.0/GrooveTools.wsdl")]
    public class GrooveTools : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Sent and refreshed through the InOut header binding on Read.
        /// </summary>
        public GrooveHeader GrooveHeaderValue;
        
        public GrooveTools() {
            // Must be replaced through Url before the first request.
            this.Url = "http://tempuri.org";
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("GrooveHeaderValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservices.groove.net/Groove/1.0/Tools#Read", RequestNamespace="http://webservices.groove.net/Groove/1.0/Tools/", ResponseNamespace="http://webservices.groove.net/Groove/1.0/Tools/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Tool[] Read() {
            // Casts results[0] to a tool array, so a missing element gives null.
            object[] results = this.Invoke("Read", new object[0]);
            return ((Tool[])(results[0]));
        }

        public System.IAsyncResult BeginRead(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Read", new object[0], callback, asyncState);
        }
        
        /// <summary>
        /// Must receive the IAsyncResult from BeginRead on this instance, and rethrows any failure
        /// from the call.
        /// </summary>
        public Tool[] EndRead(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Tool[])(results[0]));
        }
    }
    
    /// <summary>
    /// A distinct type from the GrooveHeader classes in the other namespaces, even though its XML
    /// form is the same.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservices.groove.net/Groove/1.0/Core/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://webservices.groove.net/Groove/1.0/Core/", IsNullable=false)]
    public class GrooveHeader : System.Web.Services.Protocols.SoapHeader {
        
        public string GrooveTargetName;
        
        public string TargetURL;
        
        public int TimeToLive;
        
        public string GrooveIdentityURL;
        
        public string GrooveNonce;
    }
    
    /// <summary>
    /// Element type of the tools array. ID and URI are kept as separate fields, and only URI is
    /// typed anyURI.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservices.groove.net/Groove/1.0/Tools/")]
    public class Tool {
        
        public string ID;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string URI;
        
        public string Name;
        
        public string Category;
        
        public string Creator;
        
        public string Owner;
        
        public string Type;
        
        /// <summary>
        /// A URI string, not inline content.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string Data;
    }
}
