// Stand-in for Telerik's RadAsyncUpload, written for this project (not Telerik code).
// Renders a plain <input type="file"> named after the control's UniqueID. On postback the files
// posted under that name are in UploadedFiles, and FileUploaded is raised once per file.
// Unlike Telerik's control it does not upload ahead of time: the file travels with the form, so
// the postback that carries it must be a full (not asynchronous UpdatePanel) postback, and the
// form must be multipart (set during PreRender, and again by the input when a file is chosen).
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class UploadedFile
    {
        private readonly HttpPostedFile file;

        internal UploadedFile(HttpPostedFile file) { this.file = file; }

        /// <summary>The extension of the client's file name, with its dot (".jpg").</summary>
        public string GetExtension() { return Path.GetExtension(Path.GetFileName(file.FileName)); }

        public void SaveAs(string fileName) { SaveAs(fileName, true); }

        public void SaveAs(string fileName, bool overwrite)
        {
            if (!overwrite && File.Exists(fileName)) throw new IOException("The file " + fileName + " already exists.");
            file.SaveAs(fileName);
        }
    }

    public class UploadedFileCollection : ReadOnlyCollection<UploadedFile>
    {
        internal UploadedFileCollection(System.Collections.Generic.IList<UploadedFile> list) : base(list) { }
    }

    public class FileUploadedEventArgs : EventArgs
    {
        public FileUploadedEventArgs(UploadedFile file) { File = file; }
        public UploadedFile File { get; private set; }
    }

    public delegate void FileUploadedEventHandler(object sender, FileUploadedEventArgs e);

    public class RadAsyncUpload : WebControl, IPostBackDataHandler
    {
        private UploadedFileCollection uploadedFiles;

        public RadAsyncUpload() : base(HtmlTextWriterTag.Input) { }

        /// <summary>A folder path the page may keep here; files are saved only by SaveAs.</summary>
        public string TargetFolder
        {
            get { return (string)ViewState["TargetFolder"] ?? ""; }
            set { ViewState["TargetFolder"] = value; }
        }

        public event FileUploadedEventHandler FileUploaded;

        /// <summary>The non-empty files posted with this request under this control's name.</summary>
        public UploadedFileCollection UploadedFiles
        {
            get
            {
                if (uploadedFiles == null)
                {
                    var list = new System.Collections.Generic.List<UploadedFile>();
                    HttpRequest request = Context == null ? null : Context.Request;
                    if (request != null && Page != null && Page.IsPostBack)
                    {
                        HttpFileCollection files = request.Files;
                        for (int i = 0; i < files.Count; i++)
                        {
                            if (files.AllKeys[i] != UniqueID) continue;
                            HttpPostedFile file = files[i];
                            if (file != null && file.ContentLength > 0 && !string.IsNullOrEmpty(file.FileName))
                                list.Add(new UploadedFile(file));
                        }
                    }
                    uploadedFiles = new UploadedFileCollection(list);
                }
                return uploadedFiles;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page == null) return;
            if (Page.Form != null) Page.Form.Enctype = "multipart/form-data";
            if (IsEnabled) Page.RegisterRequiresPostBack(this);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "file");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Onchange,
                "if(this.form){this.form.enctype='multipart/form-data';this.form.encoding='multipart/form-data';}");
            base.AddAttributesToRender(writer);
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            return UploadedFiles.Count > 0;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            foreach (UploadedFile file in UploadedFiles)
                if (FileUploaded != null) FileUploaded(this, new FileUploadedEventArgs(file));
        }
    }
}
