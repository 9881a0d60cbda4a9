/*
 * Serializable data holders for surfaces, the configurable forms. They cover the surface itself,
 * its fields, field types, date types, actions and lookups, the items saved on a surface, each
 * item's field values and the grid options. The classes contain no logic and link to each other by
 * int ids, and the type ids take values of the pNums enums FieldType, SurfaceDateType and
 * SurfaceGridEditType. oSurfaceField carries the settings of every field type at once, and
 * oSurfaceFieldData has one value column for each kind of value.
 */
using System;

namespace framework_business
{
    [Serializable]
    public class oSurface
    {
        public int recId { get; set; }
        public DateTime dateCreated { get; set; }
        public bool isActive { get; set; }
        public bool isComparable { get; set; }
        public bool isDefaultToForm { get; set; }
        public bool isModal { get; set; }
        public bool isPublished { get; set; }
        public bool isWizzard { get; set; }
        public bool linkUser { get; set; }
        public string name { get; set; } = string.Empty;
        public string surface { get; set; } = string.Empty;
    }

    [Serializable]
    public class oSurfaceAction
    {
        public int recId { get; set; }
        public string action { get; set; } = string.Empty;
        public int actionType { get; set; }
        public bool isActive { get; set; }
    }

    [Serializable]
    public class oSurfaceActionType
    {
        public int recId { get; set; }
        public string actionType { get; set; } = string.Empty;
        public bool isActive { get; set; }
    }

    [Serializable]
    public class oSurfaceDateType
    {
        public int recId { get; set; }
        public string surfaceDateType { get; set; } = string.Empty;
        public bool isActive { get; set; }
    }

    [Serializable]
    public class oSurfaceField
    {
        public int recId { get; set; }
        public int action { get; set; }
        public int actionSource { get; set; }
        public int actionType { get; set; }
        /// <summary>
        /// Switches CheckBoxList fields from one checkbox per lookup value to a single
        /// CheckBoxList.
        /// </summary>
        public bool alternateView { get; set; }
        /// <summary>
        /// For Content fields this is the content block to show; for Composite fields it is the
        /// composite's canvasId.
        /// </summary>
        public int contentId { get; set; }
        /// <summary>
        /// Stored as text. For DropDown (4) fields with isControlled it is the counter value; for
        /// ControlsField (28) it is the oModule recId.
        /// </summary>
        public string controlledValue { get; set; } = string.Empty;
        /// <summary>
        /// The caption of Button and MswitchMSV fields, and the text shown by Canvas (label)
        /// fields.
        /// </summary>
        public string controlText { get; set; } = string.Empty;
        public bool defaultToCurrent { get; set; }
        public bool isActive { get; set; }
        public bool isAutoPostback { get; set; }
        public bool isComparable { get; set; }
        public bool isControlled { get; set; }
        public bool isFilter { get; set; }
        public bool isGrid { get; set; }
        public bool isHidden { get; set; }
        public bool isHiddenFromView { get; set; }
        public bool isHiddenFromWizzard { get; set; }
        public bool isReadOnly { get; set; }
        public bool isUnique { get; set; }
        public int length { get; set; }
        /// <summary>
        /// The source of the choices for Lookup, RadioButtonList and CheckBoxList fields.
        /// </summary>
        public int lookupCategory { get; set; }
        /// <summary>
        /// In the designer, a group's parent is picked from the tabs, and an input field's parent
        /// from the groups.
        /// </summary>
        public int parentId { get; set; }
        public string placeholder { get; set; } = string.Empty;
        public string relationalFields { get; set; } = string.Empty;
        public string relationalObject { get; set; } = string.Empty;
        /// <summary>
        /// For Grid (11) this is the child surface whose items are shown. For RelationalField and
        /// LabelValue it is the surface whose relationalFields is shown; for LabelValue it holds
        /// that surface's recId.
        /// </summary>
        public string relationalSurface { get; set; } = string.Empty;
        public bool required { get; set; }
        public int sequence { get; set; }
        public int surfaceDateTypeId { get; set; }
        public string surfaceFieldDisplay { get; set; } = string.Empty;
        public string surfaceFieldName { get; set; } = string.Empty;
        /// <summary>
        /// A pNums.FieldType value; several enum names share each number, so any of them matches
        /// the same field type.
        /// </summary>
        public int surfaceFieldTypeId { get; set; }
        public int surfaceId { get; set; }
    }

    [Serializable]
    public class oSurfaceFieldData
    {
        public int recId { get; set; }
        public int surfaceFieldID { get; set; }
        public int surfaceFieldLookupID { get; set; }
        public bool surfaceFieldValueBool { get; set; }
        /// <summary>
        /// Text, multi-pick and file-upload values are all stored here. An Address packs its six
        /// boxes as "~1~..~|~~2~..", and an upload holds "itemId/file" under ~/upload/surface/.
        /// </summary>
        public string surfaceFieldValueChar { get; set; } = string.Empty;
        public DateTime surfaceFieldValueDate { get; set; }
        /// <summary>
        /// Holds the amounts of Numeric and Currency fields.
        /// </summary>
        public decimal surfaceFieldValueDecimal { get; set; }
        public int surfaceFieldValueNum { get; set; }
        public int surfaceId { get; set; }
        public int surfaceItemId { get; set; }
    }

    [Serializable]
    public class oSurfaceFieldType
    {
        public int recId { get; set; }
        public string surfaceFieldType { get; set; } = string.Empty;
        public bool isActive { get; set; }
    }

    [Serializable]
    public class oSurfaceGridOptions
    {
        public int recId { get; set; }
        public bool isTabbed { get; set; }
        /// <summary>
        /// A pNums.SurfaceGridEditType value, from 1 (Form) to 4 (Inline).
        /// </summary>
        public int surfaceGridEditTypeId { get; set; }
        public int surfaceId { get; set; }
    }

    [Serializable]
    public class oSurfaceItem
    {
        public int recId { get; set; }
        public int createdBy { get; set; }
        public DateTime dateCreated { get; set; }
        public DateTime dateUpdated { get; set; }
        public bool isActive { get; set; }
        public bool isDeleted { get; set; }
        public bool isWizardCompleted { get; set; }
        public int lastTabCompleted { get; set; }
        public int surfaceId { get; set; }
        public int updatedBy { get; set; }
        public int userLink { get; set; }
    }

    [Serializable]
    public class oSurfaceLookup
    {
        public int recId { get; set; }
        public int categoryId { get; set; }
        public string display { get; set; } = string.Empty;
        public bool wantsReason { get; set; }
    }

    [Serializable]
    public class oSurfaceLookupCategory
    {
        public int recId { get; set; }
        public bool isActive { get; set; }
        public string lookupCategory { get; set; } = string.Empty;
    }
}
