<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_healthSymptoms" %>
<div class="health-symptoms">
    <asp:Label ID="hfSymptoms" runat="server" Visible="false" />
    <h4>Has the child had any of these symptoms?</h4>
    <asp:GridView ID="grdSymptoms" runat="server" AutoGenerateColumns="false" CssClass="table" GridLines="None"
        OnRowDataBound="grdSymptoms_RowDataBound">
        <Columns>
            <asp:TemplateField HeaderText="Symptom">
                <ItemTemplate>
                    <asp:Label ID="lblId" runat="server" Visible="false" />
                    <%# Eval("symptom") %>
                </ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Past">
                <ItemTemplate><telerik:RadButton ID="optPast" runat="server" ToggleType="Radio" Text="Past" /></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Current">
                <ItemTemplate><telerik:RadButton ID="optCurrent" runat="server" ToggleType="Radio" Text="Current" /></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Never">
                <ItemTemplate><telerik:RadButton ID="optNever" runat="server" ToggleType="Radio" Text="Never" /></ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
    <div class="form-group">
        <label>Medicines being taken</label>
        <input type="text" id="txtDrugsTaken" runat="server" class="form-control" />
    </div>
</div>
