<%@ Page Language="C#" MasterPageFile="~/Core.master" Inherits="System.Web.UI.Page" %>
<%@ Import Namespace="framework_business" %>
<script runat="server">
    // The navigation's search box leaves its text in Session["search"]: the canvases a visitor may open
    // whose display name or SEO title, keywords or description hold it.
    protected void Page_Load(object sender, EventArgs e)
    {
        string text = Convert.ToString(Session["search"]).Trim();
        System.Collections.Generic.List<oCanvas> found = new System.Collections.Generic.List<oCanvas>();
        if (text != string.Empty)
            foreach (oCanvas canvas in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "isActive", "1", "sequence", "pal_", false))
                if ((canvas.display + "\n" + canvas.seoTitle + "\n" + canvas.seoKeywords + "\n" + canvas.seoDescription).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0 && handler.validateCanvas(canvas))
                    found.Add(canvas);
        rptResults.DataSource = found;
        rptResults.DataBind();
        lblResult.Text = text == string.Empty ? "Enter a word to search for." : found.Count == 0 ? "Nothing matches \"" + HttpUtility.HtmlEncode(text) + "\"." : string.Empty;
    }
</script>
<asp:Content ID="cntSearch" ContentPlaceHolderID="Content" runat="server">
    <h2>Search</h2>
    <asp:Label ID="lblResult" runat="server" />
    <asp:Repeater ID="rptResults" runat="server">
        <HeaderTemplate><ul class="search-results"></HeaderTemplate>
        <ItemTemplate><li><a href="/pages/<%# HttpUtility.UrlPathEncode(((oCanvas)Container.DataItem).name.ToLower()) %>"><%# HttpUtility.HtmlEncode(((oCanvas)Container.DataItem).display) %></a> <%# HttpUtility.HtmlEncode(((oCanvas)Container.DataItem).seoDescription) %></li></ItemTemplate>
        <FooterTemplate></ul></FooterTemplate>
    </asp:Repeater>
</asp:Content>
