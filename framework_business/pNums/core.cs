namespace framework_business
{
    /// <summary>The program's enumerations, used as pNums.Name.Value.</summary>
    public static partial class pNums
    {
        /// <summary>
        /// The kinds of user (oUser.userType). The code compares them by rank (Customer, Salon,
        /// Regular, Test, standard_user), so the values rise with the user's rights. Names that the
        /// code spells differently for one kind share its value.
        /// </summary>
        public enum UserType
        {
            Test = 0,
            // users who register on the public site and see only their own items
            Patient = 1,
            patient_staff = 1,
            Standard = 1,
            standard_user = 1,
            Client = 1,
            Customer = 1,
            Salon = 1,
            // staff
            Regular = 2,
            Normal = 2,
            Sales = 3,
            BIUser = 4,
            Developer = 5,
            // administration
            Administrator = 6,
            ADMINISTRATOR = 6,
            admin = 6,
            // the full set-up account
            Setup = 7
        }

        /// <summary>The modules: each value is the recId of its pal_Module row in db/seed.sql.</summary>
        public enum Module
        {
            Surface = 1,
            CONTENT = 2,
            ContentManagement = 3,
            Processing = 4,
            ProductModule = 5,
            Setup = 6,
            SetupModule = 6,
            TaskManagement = 7,
            MIOMS_MAS_SPECIFIC = 8
        }

        /// <summary>oTemplate.templateTypeId.</summary>
        public enum TemplateType
        {
            Email = 1,
            Email_Template = 1,
            EMAIL = 1,
            email = 1,
            User = 2,
            Custom = 3
        }

        /// <summary>oNote.typeId.</summary>
        public enum NoteType
        {
            SystemInfo = 1,
            SystemCreated = 2,
            Activity = 3,
            Billing = 4
        }

        /// <summary>oPromotion.layoutTypeId: one picture a row, or two.</summary>
        public enum LayoutType
        {
            Single = 1,
            Dual = 2
        }

        /// <summary>
        /// oGallery.pictureTypeId; the name is the folder under upload/gallery/image/ that holds the
        /// pictures of that type.
        /// </summary>
        public enum PictureType
        {
            content = 1
        }

        /// <summary>oMedicalSymptom.symptomType.</summary>
        public enum PatientType
        {
            child = 1
        }
}
}
