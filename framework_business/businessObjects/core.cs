/*
 * Serializable data holders for the core records: canvases with their composites and metadata,
 * content blocks, modules, notes, promotions, setup, subscribers, templates and users. They hold
 * values only, and the base controls pass some of them around; for example
 * ICanvasBase.CanvasContent carries an oCanvas and ICompositeBase.CompositeCanvas carries an
 * oComposite. The [Serializable] mark lets instances go into ASP.NET view state or a serialized
 * session. Strings default to empty rather than null, ints and bools to 0 and false, and DateTime
 * to DateTime.MinValue.
 */
using System;

namespace framework_business
{
    /// <summary>
    /// oAge keeps years as text, not as a number, so its callers do the formatting and parsing.
    /// </summary>
    [Serializable]
    public class oAge
    {
        public string years { get; set; } = string.Empty;
    }

    /// <summary>
    /// oCanvas is the value that ICanvasBase controls read their content from. parentId and
    /// sequence are plain ints, so the canvas tree and its order are built by whatever code reads
    /// them; a parentId of 0 is simply the unset default.
    /// </summary>
    [Serializable]
    public class oCanvas
    {
        public int recId { get; set; }
        public string display { get; set; } = string.Empty;
        public string externalPath { get; set; } = string.Empty;
        public bool hideNavigation { get; set; }
        public bool isAccessible { get; set; }
        public bool isComposite { get; set; }
        public bool isDefaultToForm { get; set; }
        /// <summary>
        /// isExternal and externalPath are separate values. An empty externalPath is the default
        /// whether or not isExternal is set.
        /// </summary>
        public bool isExternal { get; set; }
        public bool isPanelShown { get; set; }
        public string name { get; set; } = string.Empty;
        public string seoDescription { get; set; } = string.Empty;
        public string seoKeywords { get; set; } = string.Empty;
        public string seoTitle { get; set; } = string.Empty;
        public bool isActive { get; set; }
        public bool isRightAligned { get; set; }
        public bool isSecureLandingPage { get; set; }
        public bool isVisible { get; set; }
        public bool isVisibleFooter { get; set; }
        public int parentId { get; set; }
        public int sequence { get; set; }
    }

    [Serializable]
    public class oCanvasMetaData
    {
        public int recId { get; set; }
        public int canvasId { get; set; }
        public int entityId { get; set; }
        public int moduleId { get; set; }
        public bool isActive { get; set; }
        public int sequence { get; set; }
    }

    /// <summary>
    /// ICompositeBase fills its placeholders from the child canvases of canvasId. The composite
    /// string beside it is not interpreted here.
    /// </summary>
    [Serializable]
    public class oComposite
    {
        public int recId { get; set; }
        public string name { get; set; } = string.Empty;
        public int canvasId { get; set; }
        public string composite { get; set; } = string.Empty;
    }

    [Serializable]
    public class oContent
    {
        public int recId { get; set; }
        public string contentHTML { get; set; } = string.Empty;
        public string title { get; set; } = string.Empty;
        public bool isActive { get; set; }
        public int sequence { get; set; }
    }

    /// <summary>
    /// paramObject is typed object, so binary serialization of an oDynamicParam succeeds only when
    /// the value it holds is itself serializable.
    /// </summary>
    [Serializable]
    public class oDynamicParam
    {
        public string paramDisplayName { get; set; } = string.Empty;
        public object paramObject { get; set; }
    }

    /// <summary>
    /// Unlike its neighbours, oExceptions has no [Serializable] attribute, so it cannot be stored
    /// in view state. Its Exception property is text, not an Exception instance.
    /// </summary>
    public class oExceptions
    {
        public int recId { get; set; }
        public string Exception { get; set; } = string.Empty;
        public string source { get; set; } = string.Empty;
        public string method { get; set; } = string.Empty;
        public int userId { get; set; }
        public DateTime dateSaved { get; set; }
    }

    [Serializable]
    public class oLicence
    {
        public string customerCode { get; set; } = string.Empty;
    }

    /// <summary>
    /// oModule describes a module control. isPicklist and isSurfaceField are independent flags, and
    /// both false is the default.
    /// </summary>
    [Serializable]
    public class oModule
    {
        public int recId { get; set; }
        public string control { get; set; } = string.Empty;
        public bool isActive { get; set; }
        public string module { get; set; } = string.Empty;
        public string objectName { get; set; } = string.Empty;
        public bool isPicklist { get; set; }
        public bool isSurfaceField { get; set; }
        /// <summary>For a picklist module: the columns of objectName's table that give an item's value and text.</summary>
        public string valueField { get; set; } = string.Empty;
        public string displayField { get; set; } = string.Empty;
    }

    [Serializable]
    public class oNote
    {
        public int recId { get; set; }
        public string caption { get; set; } = string.Empty;
        public DateTime dateSaved { get; set; }
        public int entityId { get; set; }
        public bool isActive { get; set; }
        public int moduleId { get; set; }
        public string title { get; set; } = string.Empty;
        public int typeId { get; set; }
        public int userIdSaved { get; set; }
    }

    [Serializable]
    public class oPromotion
    {
        public int recId { get; set; }
        public string caption { get; set; } = string.Empty;
        public int layoutTypeId { get; set; }
        public DateTime endDate { get; set; }
        public bool isActive { get; set; }
        public DateTime startDate { get; set; }
    }

    [Serializable]
    public class oPromotionFile
    {
        public int recId { get; set; }
        public string path { get; set; } = string.Empty;
        public string fileName { get; set; } = string.Empty;
        public bool isActive { get; set; }
        public int promotionId { get; set; }
    }

    /// <summary>
    /// oSetup holds the company-wide settings in one object. Each numbered document kind (CRN, INV,
    /// QTE, RCT) has its own trio of prefix, next number and number length. This class keeps no
    /// link between those fields, and advancing a NextNum is left to its callers.
    /// </summary>
    [Serializable]
    public class oSetup
    {
        public int recId { get; set; }
        public string code { get; set; } = string.Empty;
        public string communicationEmail { get; set; } = string.Empty;
        public string customer { get; set; } = string.Empty;
        public string emailSubjectCreditNote { get; set; } = string.Empty;
        public string emailSubjectInvoice { get; set; } = string.Empty;
        public string emailSubjectQuote { get; set; } = string.Empty;
        public string emailSubjectReceipt { get; set; } = string.Empty;
        public string emailSubjectStatement { get; set; } = string.Empty;
        public bool isWebsite { get; set; }
        public string licenceKey { get; set; } = string.Empty;
        public string logoUploaded { get; set; } = string.Empty;
        /// <summary>
        /// The four NextNum counters are plain ints, 0 on a new instance.
        /// </summary>
        public int saleCRNNextNum { get; set; }
        public int saleINVNextNum { get; set; }
        public int saleQTENextNum { get; set; }
        public int saleRCTNextNum { get; set; }
        public string saleCRNPrefix { get; set; } = string.Empty;
        public string saleINVPrefix { get; set; } = string.Empty;
        public string saleQTEPrefix { get; set; } = string.Empty;
        public string saleRCTPrefix { get; set; } = string.Empty;
        public int saleCRNNumLength { get; set; }
        public int saleINVNumLength { get; set; }
        public int saleQTENumLength { get; set; }
        public int saleRCTNumLength { get; set; }
        public string securePath { get; set; } = string.Empty;
        public string sendingEmailName { get; set; } = string.Empty;
        public string theme { get; set; } = string.Empty;
        public string tradingAs { get; set; } = string.Empty;
        /// <summary>
        /// vatRate is a decimal and vatRegistered is a separate flag. Nothing here ties one to the
        /// other, so a rate can be set while vatRegistered is false.
        /// </summary>
        public decimal vatRate { get; set; }
        public bool vatRegistered { get; set; }
        public bool isActive { get; set; }
    }

    [Serializable]
    public class oSubscriber
    {
        public int recId { get; set; }
        public string email { get; set; } = string.Empty;
        public bool isActive { get; set; }
        public string name { get; set; } = string.Empty;
    }

    [Serializable]
    public class oSubscriberSMS
    {
        public int recId { get; set; }
        public bool isActive { get; set; }
        public string mobile { get; set; } = string.Empty;
        public string name { get; set; } = string.Empty;
    }

    [Serializable]
    public class oTemplate
    {
        public int recId { get; set; }
        public string templateContent { get; set; } = string.Empty;
        public string templateName { get; set; } = string.Empty;
        public int templateTypeId { get; set; }
    }

    /// <summary>
    /// Because oUser is marked [Serializable], every property, including password and resetCode,
    /// travels with an instance wherever it is serialized, such as view state or session.
    /// </summary>
    [Serializable]
    public class oUser
    {
        public int recId { get; set; }
        public string cookieId { get; set; } = string.Empty;
        public string customerCode { get; set; } = string.Empty;
        public DateTime dateCreated { get; set; }
        public DateTime dateLoggedOn { get; set; }
        public DateTime dateUpdated { get; set; }
        public string email { get; set; } = string.Empty;
        public bool isActive { get; set; }
        public bool isReset { get; set; }
        public bool isSetup { get; set; }
        public bool isTermsAccepted { get; set; }
        public string name { get; set; } = string.Empty;
        public string password { get; set; } = string.Empty;
        public string resetCode { get; set; } = string.Empty;
        public string surname { get; set; } = string.Empty;
        public string tel { get; set; } = string.Empty;
        public int userType { get; set; }
    }
}
