/*
 * Maps calls on the CRM web service to SOAP messages: each CrmService method passes its arguments
 * to SoapHttpClientProtocol.Invoke under its own name, and XmlSerializer turns them and the types
 * below into the request and response bodies. Every abstract base names its subclasses in
 * XmlInclude, so an instance goes out with an xsi:type attribute naming its class, and a reply is
 * read back into the class that attribute names. Public fields become child elements in
 * declaration order unless marked XmlAttribute or XmlText, and a field left null is not written at
 * all. Operations without a method of their own go through Execute as a Request subclass and come
 * back as the matching Response subclass.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace crmON.crmsvc_welsatia
{
    /// <summary>
    /// SOAP 1.1 client of the CRM 3.0 web service (MSCRMServices/2006/CrmService.asmx), with the
    /// calls and types that the program uses.
    /// </summary>
    [WebServiceBinding(Name = "CrmServiceSoap", Namespace = CrmService.Ns)]
    public class CrmService : SoapHttpClientProtocol
    {
        /// <summary>
        /// Target namespace of every request and response element and the prefix of each
        /// SOAPAction, as in Ns + "/Create".
        /// </summary>
        public const string Ns = "http://schemas.microsoft.com/crm/2006/WebServices";

        [SoapDocumentMethod(Ns + "/Create", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public Guid Create(BusinessEntity entity)
        {
            // Invoke finds this method by the name "Create" and sends each argument as an element
            // named after its parameter, here <entity>. It returns the reply's values as an array
            // whose item 0 is the return value.
            return (Guid)Invoke("Create", new object[] { entity })[0];
        }

        [SoapDocumentMethod(Ns + "/Retrieve", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public BusinessEntity Retrieve(string entityName, Guid id, ColumnSetBase columnSet)
        {
            return (BusinessEntity)Invoke("Retrieve", new object[] { entityName, id, columnSet })[0];
        }

        [SoapDocumentMethod(Ns + "/RetrieveMultiple", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public BusinessEntityCollection RetrieveMultiple(QueryBase query)
        {
            return (BusinessEntityCollection)Invoke("RetrieveMultiple", new object[] { query })[0];
        }

        [SoapDocumentMethod(Ns + "/Update", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public void Update(BusinessEntity entity)
        {
            // The reply carries no value, so Invoke's result is dropped. A SOAP fault from the
            // server still surfaces as a SoapException.
            Invoke("Update", new object[] { entity });
        }

        [SoapDocumentMethod(Ns + "/Delete", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public void Delete(string entityName, Guid id)
        {
            Invoke("Delete", new object[] { entityName, id });
        }

        [SoapDocumentMethod(Ns + "/Execute", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public Response Execute(Request Request)
        {
            return (Response)Invoke("Execute", new object[] { Request })[0];
        }
    }

    public enum EntityName
    {
        account,
        contact
    }

    [XmlInclude(typeof(contact)), XmlInclude(typeof(account)), XmlInclude(typeof(annotation)), XmlInclude(typeof(DynamicEntity))]
    public abstract class BusinessEntity
    {
    }

    public class BusinessEntityCollection
    {
        public BusinessEntity[] BusinessEntities;
    }

    public class DynamicEntity : BusinessEntity
    {
        [XmlAttribute]
        public string Name;
        public Property[] Properties;
    }

    [XmlInclude(typeof(KeyProperty)), XmlInclude(typeof(StringProperty))]
    public abstract class Property
    {
        [XmlAttribute]
        public string Name;
    }

    public class KeyProperty : Property
    {
        public Key Value;
    }

    public class StringProperty : Property
    {
        public string Value;
    }

    public class Key
    {
        [XmlText]
        public Guid Value;
    }

    /// <summary>
    /// Written as an element whose type and name are attributes and whose text is the record's
    /// Guid, e.g. &lt;primarycontactid type="contact"&gt;…guid…&lt;/primarycontactid&gt;.
    /// </summary>
    public class Lookup
    {
        [XmlAttribute]
        public string type;
        [XmlAttribute]
        public string name;
        [XmlText]
        public Guid Value;
    }

    public class Customer
    {
        [XmlAttribute]
        public string type;
        [XmlText]
        public Guid Value;
    }

    public class CrmBoolean
    {
        [XmlText]
        public bool Value;
    }

    public class EntityNameReference
    {
        [XmlText]
        public string Value;
    }

    public class contact : BusinessEntity
    {
        /// <summary>
        /// Only non-null fields are sent. An Update with just contactid and telephone1 set
        /// therefore replaces telephone1 on the server and leaves every other field as it was.
        /// </summary>
        public Key contactid;
        public Customer parentcustomerid;
        /// <summary>
        /// The server sets fullname itself from firstname and lastname after every create or
        /// update, so a value sent here is overwritten.
        /// </summary>
        public string firstname, middlename, lastname, fullname, nickname, salutation, suffix;
        public string address1_line1, address1_line2, address1_line3, address1_postofficebox, address1_city, address1_county;
        public string address1_stateorprovince, address1_postalcode, address1_country, address1_primarycontactname, address1_upszone;
        public string telephone1, telephone2, mobilephone, fax, pager, emailaddress1, emailaddress2, emailaddress3;
        public string jobtitle, department, description, employeeid, managername, managerphone, assistantname, assistantphone;
        public string spousesname, childrensnames, websiteurl, ftpsiteurl, externaluseridentifier, governmentid;
    }

    public class account : BusinessEntity
    {
        public Key accountid;
        public Lookup primarycontactid;
        public string name, accountnumber, description, emailaddress1, fax, telephone1, websiteurl, ftpsiteurl, sic, tickersymbol;
        public string address1_name, address1_line1, address1_line2, address1_line3, address1_postofficebox, address1_city, address1_county;
        public string address1_stateorprovince, address1_postalcode, address1_country, address1_primarycontactname, address1_fax;
        public string address1_telephone1, address1_upszone;
    }

    public class annotation : BusinessEntity
    {
        public Key annotationid;
        public Lookup objectid;
        public EntityNameReference objecttypecode;
        public CrmBoolean isdocument;
        public string subject, notetext, filename;
    }

    [XmlInclude(typeof(ColumnSet)), XmlInclude(typeof(AllColumns))]
    public abstract class ColumnSetBase
    {
    }

    public class ColumnSet : ColumnSetBase
    {
        /// <summary>
        /// Sent as &lt;Attributes&gt;&lt;Attribute&gt;name&lt;/Attribute&gt;…&lt;/Attributes&gt;.
        /// With AllColumns, or with no names, the server in this document returns every field of
        /// the record.
        /// </summary>
        [XmlArrayItem("Attribute")]
        public string[] Attributes;
    }

    public class AllColumns : ColumnSetBase
    {
    }

    [XmlInclude(typeof(QueryExpression)), XmlInclude(typeof(QueryByAttribute))]
    public abstract class QueryBase
    {
        public string EntityName;
        public ColumnSetBase ColumnSet;
    }

    public class QueryExpression : QueryBase
    {
    }

    public class QueryByAttribute : QueryBase
    {
        /// <summary>
        /// Paired with Values by index: a record matches only if, for each i, its field named
        /// Attributes[i] equals Values[i].
        /// </summary>
        [XmlArrayItem("Attribute")]
        public string[] Attributes;
        [XmlArrayItem("Value")]
        public object[] Values;
    }

    [XmlInclude(typeof(RetrieveMultipleRequest)), XmlInclude(typeof(WhoAmIRequest)), XmlInclude(typeof(CreateRequest)), XmlInclude(typeof(UploadFromBase64DataAnnotationRequest))]
    public abstract class Request
    {
    }

    [XmlInclude(typeof(RetrieveMultipleResponse)), XmlInclude(typeof(WhoAmIResponse)), XmlInclude(typeof(CreateResponse)), XmlInclude(typeof(UploadFromBase64DataAnnotationResponse))]
    public abstract class Response
    {
    }

    public class RetrieveMultipleRequest : Request
    {
        public QueryBase Query;
        /// <summary>
        /// When true, the server returns each record as a DynamicEntity whose Properties hold a
        /// KeyProperty for its id and a StringProperty for each field that has neither attributes
        /// nor child elements.
        /// </summary>
        public bool ReturnDynamicEntities;
    }

    public class RetrieveMultipleResponse : Response
    {
        public BusinessEntityCollection BusinessEntityCollection;
    }

    public class WhoAmIRequest : Request
    {
    }

    public class WhoAmIResponse : Response
    {
    }

    [XmlInclude(typeof(TargetCreateAnnotation))]
    public abstract class TargetCreate
    {
    }

    public class TargetCreateAnnotation : TargetCreate
    {
        public annotation Annotation;
    }

    public class CreateRequest : Request
    {
        /// <summary>
        /// Sent as &lt;Target xsi:type="TargetCreateAnnotation"&gt;&lt;Annotation&gt;…. The server
        /// takes Target's first child and lowercases its name, Annotation to annotation, to get the
        /// entity type.
        /// </summary>
        public TargetCreate Target;
    }

    public class CreateResponse : Response
    {
        public Guid id;
    }

    public class UploadFromBase64DataAnnotationRequest : Request
    {
        /// <summary>
        /// Must name an existing note, or the server answers with a fault. The server stores
        /// FileName, MimeType and Base64Data on that note and marks it as a document.
        /// </summary>
        public Guid AnnotationId;
        public string FileName, MimeType, Base64Data;
    }

    public class UploadFromBase64DataAnnotationResponse : Response
    {
    }
}
