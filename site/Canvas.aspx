<%@ Page Language="C#" MasterPageFile="~/Core.master" Inherits="Canvas" %>
<asp:Content ID="cntCanvas" ContentPlaceHolderID="Content" runat="server">
    <div id="divCanvas" runat="server" class="panel panel-default">
        <div id="divCanvanHeading" runat="server" class="panel-heading">
            <h2><asp:Label ID="lblCanvasHeading" runat="server" /></h2>
            <div id="divAddTask" runat="server" visible="false">
                <asp:Button ID="btnAddTask" runat="server" Text="Add Task" CausesValidation="false" OnClick="btnAddTask_Click" />
            </div>
        </div>
        <div id="divCanvasBody" runat="server" class="panel-body">
            <asp:Panel ID="pnlCanvas" runat="server">
                <asp:PlaceHolder ID="plcCanvas" runat="server" />
            </asp:Panel>
            <asp:Panel ID="pnlSurface" runat="server" Visible="false">
                <asp:PlaceHolder ID="plcSurface" runat="server" />
            </asp:Panel>
            <asp:Panel ID="pnlComposite" runat="server" Visible="false">
                <asp:PlaceHolder ID="plcComposite" runat="server" />
            </asp:Panel>
            <asp:Panel ID="pnlTaskOverlay" runat="server" Visible="false">
                <asp:PlaceHolder ID="plcCanvasTask" runat="server" />
            </asp:Panel>
            <asp:Panel ID="pnlPromotion" runat="server" Visible="false">
                <asp:PlaceHolder ID="plcPromotion" runat="server" />
            </asp:Panel>
        </div>
    </div>
    <script type="text/javascript" src="/lib/html2canvas.min.js"></script>
    <script type="text/javascript">
        // Called after "Add Task": saves a picture of the page (when the html2canvas script is on the
        // page) through the page method SaveOverlayToFile, then opens the task overlay.
        function CaptureSnapshot(name) {
            var open = function () { location.href = '/pages/overlay'; };
            if (typeof html2canvas === 'undefined' || typeof PageMethods === 'undefined') { open(); return; }
            html2canvas(document.body).then(function (canvas) {
                PageMethods.set_path('/Canvas.aspx');
                PageMethods.SaveOverlayToFile(canvas.toDataURL('image/png').split(',')[1], name, open, open);
            });
        }
    </script>
</asp:Content>
