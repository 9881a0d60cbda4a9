namespace framework_business
{
    /// <summary>The program's enumerations, used as pNums.Name.Value.</summary>
    public static partial class pNums
    {
        /// <summary>
        /// The type of a surface field (oSurfaceField.surfaceFieldTypeId, the recId of its
        /// pal_SurfaceFieldType row). The program names one type differently in different places:
        /// the admin designer, the form filler, the form saver, the grid, the view and the compare
        /// view each use their own name. Names that mean the same type share its value; the first name
        /// of each group is the one the admin designer (controls_admin_surface) uses, and the seeded
        /// field types (db/seed/surface.sql) are those values 1..29. The numbers the designer writes
        /// out in full fix part of the table: 1 tabs, 2 and 16 groups, 4 drop-downs (controlled),
        /// 7 dates, 8 buttons, 10 canvas, 11 grids, 13 relational fields, 18 content, 22 and 27 maps,
        /// 23 Mediswitch MSV, 24 composites, 28 controls fields, 29 label values.
        /// Names of one group never meet in one switch. A name whose handling fits no seeded type
        /// (another control or another stored value) keeps a value of its own above 29.
        /// </summary>
        public enum FieldType
        {
            None = 0,

            /// <summary>A tab of the form (wizard page); holds groups. Rendered as li_f + name.</summary>
            Tab = 1,
            TAB = 1,
            HEADER = 1,
            sectionHeading = 1,
            AccordionBegin = 1,
            /// <summary>The parent list of a group offers tabs (see FileSystem).</summary>
            Image = 1,

            /// <summary>A group (fieldset) under a tab; holds the input fields. Rendered as divf + name.</summary>
            Surface = 2,
            GROUP = 2,
            Seperator = 2,
            AddEdit_SubHeader = 2,
            /// <summary>The parent list of an input field offers groups.</summary>
            FileSystem = 2,
            /// <summary>A wizard page: Next and Previous step through the groups.</summary>
            TabbedSection = 2,
            PageBreak = 2,

            /// <summary>Single-line text (TextBox, surfaceFieldValueChar).</summary>
            TextBox = 3,
            TEXT = 3,
            Char = 3,
            TextEntry = 3,
            text = 3,

            /// <summary>Whole number that may run a counter (isControlled, controlledValue); TextBox, surfaceFieldValueNum.</summary>
            DropDown = 4,
            CHECKBOX = 4,
            AutoSequence = 4,
            NumberControlled = 4,
            integer = 4,
            Int = 4,

            /// <summary>Decimal number (TextBox, surfaceFieldValueDecimal).</summary>
            Numeric = 5,
            NUMBER = 5,
            Num = 5,
            NumberDecimal = 5,
            TextBoxDecimal = 5,
            Number = 5,
            currency = 5,
            Dollar = 5,

            /// <summary>Picklist (DropDownList of the lookup category or of a picklist module; surfaceFieldLookupID).</summary>
            Lookup = 6,
            DROPLIST = 6,
            StaticDropDown = 6,
            dropdown = 6,
            LookupList = 6,
            DropDownList = 6,

            /// <summary>Date (TextBox, surfaceFieldValueDate; see SurfaceDateType).</summary>
            Date = 7,
            DATETIME = 7,
            DateTimePicker = 7,
            dates = 7,
            DateTime = 7,
            LargeNumber = 7,

            /// <summary>A button (controlText is its caption).</summary>
            Button = 8,
            PARAGRAPH = 8,

            /// <summary>Radio button list of the lookup category (surfaceFieldLookupID).</summary>
            RadioButtonList = 9,
            RADIOLIST = 9,
            StaticOption = 9,
            radio = 9,
            Dropdown = 9,
            RadioButton = 9,
            RadioList = 9,

            /// <summary>A text on the form (controlText); holds no value.</summary>
            Canvas = 10,
            LABEL = 10,
            Label = 10,

            /// <summary>The items of another surface (relationalSurface) shown in this item: a child surface.</summary>
            SurfaceActionList = 11,
            SURFACEGRID = 11,
            MultiSurface = 11,
            CompanyStatutoryInformation = 11,
            Grid = 11,

            /// <summary>A calculated number shown as text.</summary>
            Math = 12,
            DEPTREE = 12,
            NumericLabel = 12,

            /// <summary>Shows a field (relationalFields) of another surface (relationalSurface); read only.</summary>
            RelationalField = 13,
            FOCUSGRID = 13,
            ReadOnly = 13,

            /// <summary>A link (the value is the address).</summary>
            HyperLink = 14,

            /// <summary>Several picks of the lookup category (checkboxes name_lookupId, or a CheckBoxList when alternateView); surfaceFieldValueChar.</summary>
            CheckBoxList = 15,
            ADHOC = 15,
            MultiSelect = 15,
            text_display = 15,
            MultiSelectList = 15,

            /// <summary>A group under a tab holding action fields.</summary>
            MultiSelectActions = 16,
            AddEdit_Divider = 16,

            /// <summary>Yes/no (CheckBox, surfaceFieldValueBool).</summary>
            CheckBox = 17,
            SPACER = 17,
            Bool = 17,
            Boolean = 17,
            checkbox = 17,
            Check = 17,
            bit = 17,

            /// <summary>A content block (contentId) shown on the form.</summary>
            Content = 18,
            ENTITYGRID = 18,
            ContentType = 18,
            AddEdit_HTML = 18,

            /// <summary>An amount (TextBox; surfaceFieldValueDecimal, or the text when it is no number).</summary>
            Currency = 19,
            UPLOAD = 19,
            Money = 19,
            DatabaseDropDown = 19,
            decimals = 19,
            DisplayOnly = 19,
            CheckBoxDecimal = 19,

            /// <summary>Multi-line text (HtmlTextArea, surfaceFieldValueChar).</summary>
            TextArea = 20,
            HTML = 20,
            HTMLSection = 20,
            state = 20,
            Varchar = 20,
            HTMLTextBox = 20,
            Html = 20,
            Memo = 20,
            MemoBox = 20,

            /// <summary>Checkbox list laid out across.</summary>
            CheckBoxListH = 21,
            CHECKLIST = 21,

            /// <summary>A map.</summary>
            Map = 22,
            MEDIAMAKER = 22,

            /// <summary>The Mediswitch MSV button (controlText is its caption).</summary>
            MswitchMSV = 23,
            CONTROLTEXT = 23,

            /// <summary>A link to a composite canvas (contentId holds the composite's canvasId).</summary>
            Composite = 24,
            COMPOSITE = 24,

            /// <summary>Picture upload (RadAsyncUpload; surfaceFieldValueChar holds "itemId/file" under ~/upload/surface/).</summary>
            FileUpload = 25,
            Attachment = 25,
            files = 25,
            Filename = 25,

            /// <summary>Address of six boxes name1..name6 (surfaceFieldValueChar "~1~..~|~~2~..").</summary>
            Address = 26,
            MultiRange = 26,
            AddressField = 26,
            user = 26,

            /// <summary>A map location.</summary>
            MapLocation = 27,

            /// <summary>A module control (controlledValue holds the oModule recId; the control's ID is the module's objectName).</summary>
            ControlsField = 28,
            ImageMap = 28,
            Module = 28,
            multi_file = 28,

            /// <summary>Shows a field (relationalFields) of the surface whose recId is relationalSurface.</summary>
            LabelValue = 29,
            userLink = 29,

            // Names whose handling fits none of the types above.
            TextBoxCount = 30,
            Decimal = 31,
            AddEdit_Header = 32,
            Report_Header = 33,
            Report_Footer = 34,
            Report_Divider = 35,
            Dropbox = 36,
            Pop = 37,
            regDropDownList = 38,
            SelectedLookupFields = 39,
            SelectedLookupFieldsMultiProject = 40
        }

        /// <summary>How a date field is entered and shown (oSurfaceField.surfaceDateTypeId, pal_SurfaceDateType).</summary>
        public enum SurfaceDateType
        {
            /// <summary>dd/MM/yyyy</summary>
            Date = 1,
            /// <summary>MMMM yyyy</summary>
            MonthYear = 2
        }

        /// <summary>How the items of a surface's grid are edited (oSurfaceGridOptions.surfaceGridEditTypeId).</summary>
        public enum SurfaceGridEditType
        {
            /// <summary>Edit opens the form (the default).</summary>
            Form = 1,
            /// <summary>Edit turns the clicked row into edit boxes.</summary>
            Popup = 2,
            /// <summary>Edit turns the whole grid into edit boxes; save stores every row.</summary>
            Row = 3,
            /// <summary>Rows open the view, which offers the edit button.</summary>
            Inline = 4
        }
}
}
