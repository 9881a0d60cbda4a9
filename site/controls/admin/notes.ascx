<%@ Control Language="C#" Inherits="framework_business.ControlBase" ClassName="controls_admin_notes" %>
<%@ Import Namespace="framework_business" %>
<%-- The notes (pal_Note) of one entity: Session["noteModuleId"] names the module and
     Session["noteEntityId"] the entity (a surface item for the surface apps). --%>
<script runat="server">
    private int ModuleId { get { return Session["noteModuleId"] is int ? (int)Session["noteModuleId"] : 0; } }
    private int EntityId { get { return Session["noteEntityId"] is int ? (int)Session["noteEntityId"] : 0; } }

    /// <summary>Lists the notes of the entity in the session, newest first.</summary>
    public override void ReloadControl()
    {
        lblNoteResult.Text = string.Empty;
        BindNotes();
    }

    private void BindNotes()
    {
        rptNotes.DataSource = EntityId > 0
            ? xData.GetTypedByCriteriaSpecificTable("recId", typeof(oNote), "moduleId,entityId,isActive", ModuleId + "," + EntityId + ",1", "dateSaved desc", "pal_", false)
            : null;
        rptNotes.DataBind();
        pnlAddNote.Visible = EntityId > 0;
    }

    protected void btnAddNote_Click(object sender, EventArgs e)
    {
        if (EntityId <= 0 || txtNoteTitle.Text.Trim().Length == 0)
        {
            lblNoteResult.Text = "Type the note's title.";
            return;
        }
        oNote note = new oNote();
        note.moduleId = ModuleId;
        note.entityId = EntityId;
        note.typeId = (int)pNums.NoteType.Activity;
        note.title = txtNoteTitle.Text.Trim();
        note.caption = txtNoteCaption.Text.Trim();
        note.dateSaved = DateTime.Now;
        note.isActive = true;
        oUser user = Session["user"] as oUser;
        if (user != null) note.userIdSaved = user.recId;
        note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_", false);
        txtNoteTitle.Text = string.Empty;
        txtNoteCaption.Text = string.Empty;
        lblNoteResult.Text = note.recId > 0 ? "The note was added." : "The note could not be added.";
        BindNotes();
    }
</script>
<asp:UpdatePanel ID="upNotes" runat="server">
    <ContentTemplate>
        <h4>Notes</h4>
        <asp:Repeater ID="rptNotes" runat="server">
            <ItemTemplate>
                <div class="surface-note">
                    <strong><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("title"))) %></strong>
                    <small><%# ((DateTime)Eval("dateSaved")).ToString("dd/MM/yyyy HH:mm") %></small>
                    <p><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("caption"))) %></p>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Panel ID="pnlAddNote" runat="server">
            <asp:TextBox ID="txtNoteTitle" runat="server" CssClass="form-control" placeholder="title" />
            <asp:TextBox ID="txtNoteCaption" runat="server" CssClass="form-control" TextMode="MultiLine" Rows="3" placeholder="note" />
            <asp:LinkButton ID="btnAddNote" runat="server" CssClass="btn btn-default" CausesValidation="false" OnClick="btnAddNote_Click">Add note</asp:LinkButton>
        </asp:Panel>
        <asp:Label ID="lblNoteResult" runat="server" />
    </ContentTemplate>
</asp:UpdatePanel>
