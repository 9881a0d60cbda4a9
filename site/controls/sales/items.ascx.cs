/*
 * Manages sales items through three panels: a list of items that are not deleted, an edit form and
 * a read-only view. TogglePanels switches between the panels, and the click handlers load records
 * through xData and fill either the form or the view. Session["ItemId"] and Session["Item"] carry
 * the record being worked on between postbacks. btnSave_Click updates that record when
 * utils.verifySession reports "Item", and inserts a new one otherwise. Any failure is logged
 * through exception.HandleException, and the user is redirected to /error.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Reflection;
using framework_business;
using System.Linq.Expressions;
using framework_library;

public partial class controls_sales_items : System.Web.UI.UserControl
{    
    #region controll functions
    /// <summary>
    /// Rebinds the item list and the type dropdown, the same pair Page_Load binds only on the first
    /// request, so a caller can refresh the control after a postback.
    /// </summary>
    public void ReloadControl()
    {
        try
        {
            BindItemData();
            BindItemTypes();
        }
        catch (Exception ex)
        {
            // Redirect with endResponse false does not stop the request, so the rest of the page
            // lifecycle still runs after the redirect is queued.
            exception.HandleException("Item:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["Item"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion
    #region custom functions
    private void BindItemData()
    {
        try
        {
            // The LEFT JOIN keeps items whose itemType matches no type row and labels them
            // 'Service'. ISNULL(isDeleted,0) = 0 keeps rows whose flag is null or false, which
            // hides the rows lnkRemove_Click soft-deletes.
            string ItemCriteria = "SELECT I.*, ISNULL(T.itemType, 'Service') itemTypeDescription FROM pal_SalesItem I LEFT JOIN pal_SalesItemType T ON T.recId = I.itemType WHERE ISNULL(I.isDeleted,0) = 0 ";
            DataTable ItemsDataSet = xData.GetCustomTypedTable(ItemCriteria, false);

            rptItems.DataSource = ItemsDataSet;
            rptItems.DataBind();
        }
        catch (Exception ex)
        {
            exception.HandleException("Item:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["Item"]);
            Response.Redirect("/error", false);
        }
    }

    private void BindItemTypes()
    {
        try
        {
            // Only types with isActive = "1" are loaded. An item whose type is inactive or missing
            // finds no dropdown entry, which both populate methods guard against with FindByValue.
            DataTable ItemTypesDataSet = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSalesItemType), "isActive", "1", "", "pal_", false);

            ddItemTypes.DataSource = ItemTypesDataSet;
            ddItemTypes.DataTextField = "itemType";
            // The value is the type's recId, which SavePageFormValues turns back into an int with
            // int.Parse.
            ddItemTypes.DataValueField = "recId";
            ddItemTypes.DataBind();
        }
        catch (Exception ex)
        {
            exception.HandleException("Item:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["Item"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills the edit form from the item. The three price boxes are filled only when code is not
    /// exactly the empty string; otherwise they are cleared rather than showing formatted values.
    /// </summary>
    private void PopulatePageFormValues(ref oSalesItem _Item)
    {
        try
        {
            txtCode.Value = _Item.code;
            txtDescription.Value = _Item.description;
            // The dropdown falls back to its first active type when the item's type is not listed,
            // so saving the form without changes stores that first type.
            ddItemTypes.SelectedIndex = 0;
            if (ddItemTypes.Items.FindByValue(_Item.itemType.ToString()) != null)
                ddItemTypes.SelectedValue = _Item.itemType.ToString();

            txtComments.Value = _Item.comments;
            txtUnitMeasure.Value = _Item.unitMeasure;

            if (_Item.code != "")
                txtBuyPrice.Value = utils.returnFormattedDecimal(Convert.ToString(_Item.BuyPriceExcl), false);
            else
                txtBuyPrice.Value = "";

            if (_Item.code != "")
                txtSellPriceExcl.Text = utils.returnFormattedDecimal(Convert.ToString(_Item.SellPriceExcl), false);
            else
                txtSellPriceExcl.Text = "";

            if (_Item.code != "")
                txtSellPriceIncl.Text = utils.returnFormattedDecimal(Convert.ToString(_Item.SellPriceIncl), false);
            else
                txtSellPriceIncl.Text = "";
        }
        catch (Exception ex)
        {
            exception.HandleException("Item:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills the read-only labels, HTML-encoding the free-text values because a Label writes its
    /// Text unencoded. If the item's type is not in the dropdown, lblvItemType keeps whatever text
    /// it had before.
    /// </summary>
    private void PopulateViewFormValues(ref oSalesItem _Item)
    {
        try
        {
            lblvItemCode.Text = HttpUtility.HtmlEncode(_Item.code);
            lblvItemDescription.Text = HttpUtility.HtmlEncode(_Item.description);

            if (ddItemTypes.Items.FindByValue(_Item.itemType.ToString()) != null)
                lblvItemType.Text = HttpUtility.HtmlEncode(ddItemTypes.Items.FindByValue(_Item.itemType.ToString()).Text);

            lblvDetailedDescription.Text = HttpUtility.HtmlEncode(_Item.comments);
            lblvUnitOfMeasure.Text = HttpUtility.HtmlEncode(_Item.unitMeasure); 
            lblvBuyPrice.Text = utils.returnFormattedDecimal(Convert.ToString(_Item.BuyPriceExcl), false);
            lblvSellPriceEx.Text = txtSellPriceExcl.Text = utils.returnFormattedDecimal(Convert.ToString(_Item.SellPriceExcl), false);
            lblvSellPriceIn.Text = utils.returnFormattedDecimal(Convert.ToString(_Item.SellPriceIncl), false);

            // The heading edit button carries this item's recId, the kind of value lnkEdit_Click
            // parses from a LinkButton's CommandArgument.
            btnEditItem.CommandArgument = _Item.recId.ToString();
        }
        catch (Exception ex)
        {
            exception.HandleException("Item:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Copies the form back onto the item and always clears isDeleted. decimal.TryParse sets its
    /// out value to zero on failure, so a blank or unparseable price such as "abc" is saved as 0.
    /// Group separators are accepted, so "1,150.00" in a comma-grouping culture parses as 1150.00.
    /// int.Parse throws when the dropdown has no selected value, and the catch then logs and
    /// redirects.
    /// </summary>
    private void SavePageFormValues(ref oSalesItem _Item)
    {
        try
        {
            _Item.isDeleted = false;
            _Item.code = txtCode.Value;
            _Item.description = txtDescription.Value;
            _Item.itemType = int.Parse(ddItemTypes.SelectedValue);
            _Item.comments = txtComments.Value;
            _Item.unitMeasure = txtUnitMeasure.Value; 

            decimal _DecBuyPriceExcl = new decimal(0.00);
            decimal.TryParse(txtBuyPrice.Value, out _DecBuyPriceExcl);
            _Item.BuyPriceExcl = _DecBuyPriceExcl;

            decimal _DecSellPriceExcl = new decimal(0.00);
            decimal.TryParse(txtSellPriceExcl.Text, out _DecSellPriceExcl);
            _Item.SellPriceExcl = _DecSellPriceExcl;

            decimal _DecSellPriceIncl = new decimal(0.00);
            decimal.TryParse(txtSellPriceIncl.Text, out _DecSellPriceIncl);
            _Item.SellPriceIncl = _DecSellPriceIncl;
        }
        catch (Exception ex)
        {
            exception.HandleException("Item:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    #endregion
    #region UI animations
    /// <summary>
    /// Hides a button by CSS class instead of Visible, so the button is still rendered. The class
    /// string is split on spaces, and Except drops blanks, duplicates and any existing hide class.
    /// Hiding appends the class exactly once. For example, "btn  btn noShowSurfaceAdd" becomes
    /// "btn" when shown and "btn noShowSurfaceAdd" when hidden.
    /// </summary>
    private void ToggleHeadingButtonVisibility(bool show, LinkButton btn)
    {
        try
        {
            string hideClass = "noShowSurfaceAdd";
            if (show)
            {
                btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new[] { "", hideClass }).ToArray());
            }
            else
            {
                btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new[] { "", hideClass }).Concat(new[] { hideClass }).ToArray());
            }
        }
        catch { }
    }

    /// <summary>
    /// Shows exactly one of the three panels for a known name. An unknown name leaves the panels as
    /// they are but still runs the lines after the switch. Because pnlResult is hidden on every
    /// call, a caller that wants a message shown must set pnlResult.Visible after calling this.
    /// </summary>
    private void TogglePanels(string panelName)
    {
        switch (panelName)
        {
            case "pnlItemPage":

                ToggleHeadingButtonVisibility(false, btnNewItem);
                ToggleHeadingButtonVisibility(false, btnEditItem);

                pnlItemPage.Visible = true;
                pnlItemList.Visible = false;
                pnlItemView.Visible = false;
                break;
            case "pnlItemList":

                ToggleHeadingButtonVisibility(true, btnNewItem);
                ToggleHeadingButtonVisibility(false, btnEditItem);

                pnlItemPage.Visible = false;
                pnlItemList.Visible = true;
                pnlItemView.Visible = false;
                break;
            case "pnlItemView":

                ToggleHeadingButtonVisibility(false, btnNewItem);
                ToggleHeadingButtonVisibility(true, btnEditItem);

                pnlItemPage.Visible = false;
                pnlItemList.Visible = false;
                pnlItemView.Visible = true;
                break;
        }

        pnlResult.Visible = false;
        upHeading.Update();
    }
    #endregion
    #region events
    /// <summary>
    /// Binding happens only on the first request. Postbacks rely on view state, and handlers that
    /// change data rebind the list themselves.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!Page.IsPostBack)
            {
                BindItemData();
                BindItemTypes();              
            }           
        }
        catch (Exception ex)
        {
            exception.HandleException("Item:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["Item"]);
            Response.Redirect("/error", false);
        }
    }
    protected void btnNewItem_Click(object sender, EventArgs e)
    {
        try
        {
            TogglePanels("pnlItemPage");

            // Clearing the item context here makes the next save take the insert branch of
            // btnSave_Click.
            Session["ItemId"] = 0;
            utils.disposeSession("Item");

            oSalesItem _Item = new oSalesItem();
            PopulatePageFormValues(ref _Item);
            // Re-enables the code box, which lnkEdit_Click and the stay-on-form branch of
            // btnSave_Click disable for items that have a code.
            txtCode.Disabled = false;

        }
        catch (Exception ex)
        {
            exception.HandleException("Item:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["Item"]);
            Response.Redirect("/error", false);
        }
    }
    protected void lnkEdit_Click(object sender, EventArgs e)
    {
        oSalesItem _Item = new oSalesItem();
        ArrayList _Itemlist = new ArrayList();
        try
        {
            // The type check is exact, so a sender derived from LinkButton is ignored.
            if (sender.GetType() == typeof(LinkButton))
            {
                // A non-numeric argument throws into the catch, and ids of zero or less are
                // ignored without any message.
                int _Id = int.Parse(((LinkButton)sender).CommandArgument);                
                if (_Id > 0)
                {
                    Session["ItemId"] = _Id;

                    _Itemlist = xData.GetTypedByCriteriaSpecific("recId", typeof(oSalesItem), "recId", _Id.ToString(), "", "pal_", false);
                    // Only the first matching record is used. If none is found, the form keeps its
                    // previous values and Session["Item"] is not replaced, yet the edit panel is
                    // still shown.
                    foreach (oSalesItem __Item in _Itemlist)
                    {
                        _Item = __Item;

                        PopulatePageFormValues(ref _Item);
                        if(txtCode.Value != string.Empty)
                            txtCode.Disabled = true;

                        Session["Item"] = _Item;
                        break;
                    }

                    TogglePanels("pnlItemPage");
                    upItems.Update();
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Item:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["Item"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Soft-deletes by setting isDeleted and saving the record. The rebind then drops the row,
    /// because BindItemData filters on that flag. The success message appears only when UpdateTyped
    /// returns true.
    /// </summary>
    protected void lnkRemove_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int _Id = int.Parse(((LinkButton)sender).CommandArgument);
                ArrayList _Itemlist = xData.GetTypedByCriteriaSpecific("recId", typeof(oSalesItem), "recId", _Id.ToString(), "", "pal_", false);
                foreach (oSalesItem __Item in _Itemlist)
                {
                    __Item.isDeleted = true;
                    if (xData.UpdateTyped("recId", _Id.ToString(), typeof(oSalesItem), __Item, "pal_", false))
                    {
                        BindItemData();
                        pnlResult.Visible = true;
                        lblResult.Text = "the selected Item was deleted successfully.";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Item:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["Item"]);
            Response.Redirect("/error", false);
        }
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        try
        {
            // Clears the edit context so the next save through this form inserts rather than
            // updates.
            Session["ItemId"] = 0;
            utils.disposeSession("Item");

            BindItemData();
            TogglePanels("pnlItemList");
        }
        catch (Exception ex)
        {
            exception.HandleException("Item:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["Item"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Handles several save buttons, told apart by control ID. btnSaveDraft stores the item as
    /// inactive. btnSaveBack and btnSaveDraft return to the list, btnSaveAndNew opens a blank form,
    /// and any other ID stays on the saved item.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {        
        oSalesItem _Item = new oSalesItem();
        try
        {
            Control _Control = (Control)sender;
            if (_Control == null)
                return;

            bool save = false;
            if (utils.verifySession("Item"))
            {
                _Item = (oSalesItem)Session["Item"];

                // The lookup is by trimmed code, and the item being edited is recognised by its
                // own recId so that it does not block itself.
                ArrayList _ItemList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSalesItem), "code", txtCode.Value.Trim(), "", "pal_", false);                
                foreach (oSalesItem __Item in _ItemList)
                {
                    // Any other record holding the same non-blank code stops the save before
                    // anything is written.
                    if (__Item.recId != _Item.recId && txtCode.Value.Trim() != "")
                    {
                        pnlResult.Visible = true;
                        lblResult.Text = "An Item with this code already exists on the system";
                        return;
                    }
                }
                // Only btnSaveDraft saves an inactive item. rptItems_ItemDataBound later marks
                // such rows with the "draft" class.
                _Item.isActive = (_Control.ID == "btnSaveDraft" ? false : true);

                SavePageFormValues(ref _Item);
                // When UpdateTyped returns false, save stays false, so no navigation happens and
                // no result message is set.
                if (xData.UpdateTyped("recId", _Item.recId.ToString(), typeof(oSalesItem), _Item, "pal_", false))
                {
                    save = true;
                    lblResult.Text = "your changes were updated successfully.";
                }
            }
            else
            {
                // A blank code skips the duplicate check, so several items may be stored without a
                // code.
                if(txtCode.Value != "" && xData.VerifyExists ("recId", typeof(oSalesItem), "code", txtCode.Value, "", "pal_", false))
                { 
                    pnlResult.Visible = true;
                    lblResult.Text = "An Item with this code already exists on the system";
                    return;
                }

                _Item.isActive = (_Control.ID == "btnSaveDraft" ? false : true);

                SavePageFormValues(ref _Item);
                // SaveTyped returns the new recId, and any value above zero counts as success.
                _Item.recId = xData.SaveTyped("recId", typeof(oSalesItem), _Item, "pal_", false);

                if (_Item.recId > 0)
                {
                    save = true;
                    lblResult.Text = "your Item was created successfully.";

                    // When the routed "canvas-title" is "sales", a "ReloadItems" command is
                    // bubbled up through the parent controls' OnBubbleEvent so a container can
                    // refresh.
                    if (handler.GetRoutedData("canvas-title") == "sales")
                    {
                        CommandEventArgs e1 = new CommandEventArgs("ReloadItems", "");
                        RaiseBubbleEvent(null, e1);
                    }
                }
            }

            // For btnSaveBack, btnSaveDraft and btnSaveAndNew, TogglePanels hides pnlResult, so
            // the success text set above is not shown. Only the last branch shows it.
            if (save)
            {
                if (_Control.ID == "btnSaveBack" || _Control.ID == "btnSaveDraft")
                {
                    Session["ItemId"] = 0;
                    utils.disposeSession("Item");

                    BindItemData();
                    TogglePanels("pnlItemList");
                }
                else if (_Control.ID == "btnSaveAndNew")
                {
                    TogglePanels("pnlItemPage");

                    Session["ItemId"] = 0;
                    utils.disposeSession("Item");

                    oSalesItem _NewItem = new oSalesItem();
                    PopulatePageFormValues(ref _NewItem);
                    txtCode.Disabled = false;
                }
                else
                {                    
                    // Keeping the saved item, including a recId just assigned by SaveTyped, makes
                    // a further save from this form update that record instead of inserting it
                    // again.
                    Session["ItemId"] = _Item.recId;
                    Session["Item"] = _Item;

                    BindItemData();
                    pnlResult.Visible = true;

                    if (txtCode.Value != string.Empty)
                        txtCode.Disabled = true;
                    else
                        txtCode.Disabled = false;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Item:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["Item"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// When the setup marks the business as VAT-registered and the exclusive price parses, the
    /// inclusive box receives CalculateVAT's result with flag false, formatted as N2. Otherwise the
    /// text is copied as typed, so an unregistered setup turns 100 into 100 in both boxes.
    /// </summary>
    protected void txtSellPriceExcl_TextChanged(object sender, EventArgs e)
    {
        //calcualte the price inclusive of VAT        
        string _SellPrice = txtSellPriceExcl.Text;
        oSetup _Setup = handler.ReturnSetup(false);

        if (_Setup.vatRegistered)
        {
            decimal _SellPriceEx;
            if (decimal.TryParse(txtSellPriceExcl.Text, out _SellPriceEx))
                _SellPrice = utils.CalculateVAT(_Setup.vatRate, _SellPriceEx, false).ToString("N2");
        }

        txtSellPriceIncl.Text = _SellPrice;
    }
    /// <summary>
    /// This mirrors the exclusive handler, calling CalculateVAT with flag true on the parsed
    /// inclusive price and writing the result to the exclusive box.
    /// </summary>
    protected void txtSellPriceIncl_TextChanged(object sender, EventArgs e)
    {
        //calculate the price exclusive of VAT        
        string _SellPriceEx = txtSellPriceIncl.Text;
        oSetup _Setup = handler.ReturnSetup(false);

        if (_Setup.vatRegistered)
        {
            decimal _SellPrice;
            if (decimal.TryParse(txtSellPriceIncl.Text, out _SellPrice))
                _SellPriceEx = utils.CalculateVAT(_Setup.vatRate, _SellPrice, true).ToString("N2");
        }

        txtSellPriceExcl.Text = _SellPriceEx;
    }
    protected void rptItems_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {        
        try
        {
            // ItemIndex is -1 for the header and footer templates, which carry no item data.
            if (e.Item.ItemIndex != -1)
            {
                HiddenField hfActive = e.Item.FindControl("hfActive") as HiddenField;

                if (hfActive != null)
                {
                    // The hidden value is compared with bool.ToString(), which is "False", and the
                    // comparison is case-sensitive, so values such as "false" or "0" do not mark
                    // the row. A missing trID control makes the cast fail into the catch.
                    if (hfActive.Value == false.ToString())
                    {
                        HtmlTableRow tr = (HtmlTableRow)e.Item.FindControl("trID");
                        tr.Attributes.Add("class", "draft");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Item:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Loads the first record with the clicked recId into the read-only view, stores it in
    /// Session["Item"] and shows the view panel. Ids of zero or less are ignored, and a missing
    /// record leaves the labels unchanged.
    /// </summary>
    protected void lnkView_Click(object sender, EventArgs e)
    {
        oSalesItem _Item = new oSalesItem();
        ArrayList _Itemlist = new ArrayList();
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int _Id = int.Parse(((LinkButton)sender).CommandArgument);
                if (_Id > 0)
                {
                    Session["ItemId"] = _Id;

                    _Itemlist = xData.GetTypedByCriteriaSpecific("recId", typeof(oSalesItem), "recId", _Id.ToString(), "", "pal_", false);
                    foreach (oSalesItem __Item in _Itemlist)
                    {
                        _Item = __Item;
                        PopulateViewFormValues(ref _Item);

                        Session["Item"] = _Item;
                        break;
                    }
                    TogglePanels("pnlItemView");
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Item:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
