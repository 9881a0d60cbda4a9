<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_healthHistory" %>
<div class="health-history">
    <asp:Label ID="hfSpecifiedConditions" runat="server" Visible="false" />
    <asp:Label ID="hfFamily" runat="server" Visible="false" />
    <asp:Label ID="hfTreated" runat="server" Visible="false" />
    <asp:Label ID="hfSocial" runat="server" Visible="false" />
    <asp:Label ID="hfPastCurrentData" runat="server" Visible="false" />

    <h4>Have you ever had any of these conditions?</h4>
    <asp:GridView ID="grdSpecifiedConditions" runat="server" AutoGenerateColumns="false" CssClass="table" GridLines="None"
        OnRowDataBound="grdSpecifiedConditions_RowDataBound">
        <Columns>
            <asp:TemplateField HeaderText="Condition">
                <ItemTemplate>
                    <asp:Label ID="lblId" runat="server" Visible="false" />
                    <%# Eval("condition") %>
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
        <label>Any other serious illness, operation or injury?</label>
        <input type="text" id="txtHistorySeriousConditions" runat="server" class="form-control" />
    </div>

    <h4>Family history</h4>
    <div class="form-group">
        <label>Has anyone in your family had any of these conditions?</label>
        <asp:CheckBoxList ID="familyConditions" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
            <asp:ListItem Value="Heart disease">Heart disease</asp:ListItem>
            <asp:ListItem Value="High blood pressure">High blood pressure</asp:ListItem>
            <asp:ListItem Value="Stroke">Stroke</asp:ListItem>
            <asp:ListItem Value="Diabetes">Diabetes</asp:ListItem>
            <asp:ListItem Value="Cancer">Cancer</asp:ListItem>
            <asp:ListItem Value="Asthma">Asthma</asp:ListItem>
            <asp:ListItem Value="Mental illness">Mental illness</asp:ListItem>
        </asp:CheckBoxList>
    </div>
    <div class="form-group">
        <label>Were they treated for it?</label>
        <asp:RadioButtonList ID="familyTreated" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
            <asp:ListItem Value="Yes">Yes</asp:ListItem>
            <asp:ListItem Value="No">No</asp:ListItem>
        </asp:RadioButtonList>
    </div>
    <div class="form-group">
        <label>Hereditary conditions</label>
        <input type="text" id="txtHistoryHereditaryConditions" runat="server" class="form-control" />
    </div>

    <h4>Past and current treatment</h4>
    <asp:GridView ID="grdPastCurrentConditions" runat="server" AutoGenerateColumns="false" CssClass="table" GridLines="None"
        OnRowDataBound="grdPastCurrentConditions_RowDataBound">
        <Columns>
            <asp:TemplateField HeaderText="Condition">
                <ItemTemplate>
                    <asp:Label ID="lblId" runat="server" Visible="false" />
                    <%# Eval("condition") %>
                </ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Age when treated">
                <ItemTemplate><asp:TextBox ID="txtTreatmentAge" runat="server" CssClass="form-control" MaxLength="20" /></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Kind of care">
                <ItemTemplate><asp:TextBox ID="txtCareType" runat="server" CssClass="form-control" MaxLength="100" /></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Care given by">
                <ItemTemplate><asp:TextBox ID="txtCareGiver" runat="server" CssClass="form-control" MaxLength="100" /></ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>

    <h4>Social history</h4>
    <asp:GridView ID="grdSocialHistory" runat="server" AutoGenerateColumns="false" CssClass="table" GridLines="None"
        OnRowDataBound="grdSocialHistory_RowDataBound">
        <Columns>
            <asp:TemplateField HeaderText="Habit">
                <ItemTemplate>
                    <asp:Label ID="lblId" runat="server" Visible="false" />
                    <%# Eval("condition") %>
                    <telerik:RadButton ID="chkCigarettes" runat="server" ToggleType="CheckBox" Text="Cigarettes" />
                    <telerik:RadButton ID="chkCigars" runat="server" ToggleType="CheckBox" Text="Cigars" />
                    <telerik:RadButton ID="chkPipe" runat="server" ToggleType="CheckBox" Text="Pipe" />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Daily">
                <ItemTemplate><telerik:RadButton ID="optDaily" runat="server" ToggleType="Radio" Text="Daily" /></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Weekends">
                <ItemTemplate><telerik:RadButton ID="optWeekends" runat="server" ToggleType="Radio" Text="Weekends" /></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Occasionally">
                <ItemTemplate><telerik:RadButton ID="optOccassionally" runat="server" ToggleType="Radio" Text="Occasionally" /></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Never">
                <ItemTemplate><telerik:RadButton ID="optNever" runat="server" ToggleType="Radio" Text="Never" /></ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
</div>
