/*
 * Shopping-cart control that collects a quote request. Page_Load makes sure the session holds a
 * user record, found by the request's anonymous id and the site code or else created. It then
 * finds or creates that user's unsent order. RefreshOrder recalculates the order total, shows it
 * and stores the order in Session["order"], which BindProducts and CurrentOrderId later read. The
 * row update and remove handlers change one order item and then call RefreshOrder again.
 * Submitting saves the form into the user, emails the quote to the admin address and then to the
 * user, and marks the order as sent, which closes this cart.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_library;
using framework_business;
using System.Configuration;
using System.Reflection;


public partial class controls_module_cart : System.Web.UI.UserControl
{
    /// <summary>
    /// Sums unitPrice × qty over the order's item rows, stores and displays that total, caches the
    /// order in session and rebinds the repeater. For example, items 2 × 10.00 and 1 × 5.50 give
    /// 25.50. A sent order is shown as an empty cart with 0.00 instead. If no order has this id,
    /// the loop body never runs and the control is left unchanged.
    /// </summary>
    private void RefreshOrder(int orderId)
    {
        try
        {
            foreach (oOrder _order in xData.GetTypedByCriteriaSpecific("recId", typeof(oOrder), "recId", orderId.ToString()))
            {
                if (!_order.orderSent)
                {
                    decimal total = new decimal(0);

                    foreach (oOrderItems _orderItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oOrderItems), "orderId", orderId.ToString()))
                        total += _orderItem.unitPrice * (decimal)_orderItem.qty;

                    _order.orderTotal = total;
                    
                    xData.UpdateTyped("recId", _order.recId.ToString(), typeof(oOrder), _order);

                    lblTotal.Text = utils.returnFormattedDecimal(System.Convert.ToString(total), false);

                    // This must happen before BindProducts, which takes the order id from
                    // Session["order"]. The update and remove handlers also read that id through
                    // CurrentOrderId.
                    Session["order"] = _order;

                    BindProducts();
                }
                else
                {
                    rptOrder.DataSource = null;
                    rptOrder.DataBind();
                    lblTotal.Text = "0.00";
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("cart:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Gives the recId of the order cached by RefreshOrder, or 0 when the session holds no order.
    /// </summary>
    private int CurrentOrderId()
    {
        if (utils.verifySession("order"))
            return ((oOrder)Session["order"]).recId;
        return 0;
    }

    /// <summary>
    /// Binds the repeater to the product rows of the session order. With no order in session, the
    /// repeater keeps whatever it already had.
    /// </summary>
    private void BindProducts()
    {
        try
        {
            if (utils.verifySession("order"))
            {
                oOrder _order = (oOrder)Session["order"];
                rptOrder.DataSource = xData.FetchProductOrderItems(_order.recId, false);
                rptOrder.DataBind();
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("cart:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }


    /// <summary>
    /// Fills the form from the user record. A stored cookieId ticks remember-me. Accepted terms
    /// enable the submit button in the same style that chkTerms_CheckedChanged gives it.
    /// </summary>
    private void PopulateUserValues(ref oUser _user)
    {
        try
        {
            
            txbCartEmail.Text = _user.email;
            txbCartLastName.Text = _user.surname;
            txbCartName.Text = _user.name;
            txbCartTelephone.Text = _user.tel;

            if (_user.cookieId != string.Empty)
                chkCartRememberMe.Checked = true;

            if (_user.isTermsAccepted)
            {
                chkTerms.Checked = true;
                btnSubmit.Enabled = true;
                btnSubmit.CssClass = "btn btn-success";
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("cart:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Copies the form back into the user object only. The change is stored when the caller saves
    /// it, as btnSubmit_Click does. Unticking remember-me does not clear an existing cookieId; only
    /// a tick writes one.
    /// </summary>
    private void SaveUserValues(ref oUser _user)
    {
        try
        {
            _user.email = txbCartEmail.Text;
            _user.surname = txbCartLastName.Text;
            _user.name = txbCartName.Text;
            _user.tel = txbCartTelephone.Text;

            if (chkCartRememberMe.Checked)
                _user.cookieId = Request.AnonymousID;

            _user.isTermsAccepted = chkTerms.Checked;

        }
        catch (Exception ex)
        {
            exception.HandleException("cart:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }


    /// <summary>
    /// This runs on every request. With no user in session but an anonymous id present, it loads or
    /// creates the user and caches it. On the first load only, it also remembers the referring
    /// page, opens or creates the unsent order, refreshes the grid and fills the form.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        oUser _user = new oUser();

        try
        {

           
            //create user cookie and session
            if (!utils.verifySession("user") && Request.AnonymousID != null)
            {
                oSetup _setup = handler.ReturnSetup(false);

                String key = Request.AnonymousID;
                // Criteria names and values are both comma-joined and match by position: cookieId
                // gets the anonymous id and customerCode gets the site code. Only the first match
                // is used.
                foreach (oUser _u in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "cookieId,customerCode", key + "," + _setup.code, "", "pal_", true))
                {
                    _user = _u;
                    break;
                }

                // recId is still 0 here when no stored user matched, so a new user is saved for
                // this anonymous id and site code.
                if (_user.recId == 0)
                {
                    _user.cookieId = key;
                    _user.dateCreated = DateTime.Now;
                    _user.customerCode = _setup.code;
                    // SaveTyped returns the new record id. Keeping it lets the order lookup by
                    // userId below work for this user.
                    _user.recId = xData.SaveTyped("recId", typeof(oUser), _user, "pal_", true);
                }
                Session["user"] = _user;
            }

            if (!IsPostBack)
            {
                // The referrer is kept only when it is a different URL, so reloading the cart does
                // not replace the page that btnContinue_Click returns to.
                if (Request.UrlReferrer != null && Request.UrlReferrer.AbsoluteUri != Request.Url.AbsoluteUri)
                    Session["page"] = Request.UrlReferrer;
                if (Request.UrlReferrer != null && Request.UrlReferrer.AbsoluteUri != Request.Url.AbsoluteUri)
                    Session["page"] = Request.UrlReferrer;

                if (utils.verifySession("user"))
                {
                    _user = (oUser)Session["user"];

                    if (_user.recId > 0)
                    {
                        oOrder _order = new oOrder();
                        // The values "<userId>,0" select this user's orders that are not yet sent.
                        // The first one is treated as the open cart.
                        foreach (oOrder _o in xData.GetTypedByCriteriaSpecific("recId", typeof(oOrder), "userId,orderSent", _user.recId + ",0"))
                        {
                            _order = _o;
                            break; ;
                        }

                        // With no open order, an empty one is stored for the user. Its new id lets
                        // RefreshOrder run below.
                        if (_order.recId == 0)
                        {
                            _order.userId = _user.recId;
                            _order.recId = xData.SaveTyped("recId", typeof(oOrder), _order);
                        }

                        //reset the grid
                        if (_order.recId > 0)
                            RefreshOrder(_order.recId);

                        PopulateUserValues(ref _user);
                    }
                }

            }
            

        }
        catch (Exception ex)
        {
            exception.HandleException("cart:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// The clicked button's CommandArgument holds the order item id. The handler finds the repeater
    /// row whose btnUpdate has the same argument and reads that row's quantity. It then loads the
    /// item, limited to the session order, saves the new qty and refreshes the total.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        int qty = 1;
        TextBox txbQty = new TextBox();
        oOrderItems _orderItem = new oOrderItems();

        try
        {
            int recId = int.Parse(((Button)sender).CommandArgument);
            if (recId > 0)
            {
                foreach (RepeaterItem r in rptOrder.Items)
                {
                    Button btnUpdate = (Button)r.FindControl("btnUpdate");
                    // int.Parse throws on a non-numeric argument in any row checked before the
                    // match, and that sends the user to the error page.
                    if (recId == int.Parse(btnUpdate.CommandArgument))
                    {
                        txbQty = (TextBox)r.FindControl("txbQty");
                        // TryParse sets qty to 0 when the text is not a number. qty stays 1 only
                        // when no row matches.
                        int.TryParse(txbQty.Text, out qty);
                        break;
                    }
                }

                //get the orderitem 
                foreach (oOrderItems _oitem in xData.GetTypedByCriteriaSpecific("recId", typeof(oOrderItems), "recId,orderId", recId.ToString() + "," + CurrentOrderId().ToString()))
                {
                    _orderItem = _oitem;
                    break;
                }                

                // If no item matched the id within the current order, _orderItem is still the
                // blank one, and the recId check below skips the update.
                _orderItem.qty = qty;
                if (_orderItem.recId > 0 && xData.UpdateTyped("recId", _orderItem.recId.ToString(), typeof(oOrderItems), _orderItem))
                {
                    RefreshOrder(_orderItem.orderId);
                    // Sends the changed total and grid back through the update panel, since the
                    // update button is registered as an async postback in rptOrder_ItemDataBound.
                    upCart.Update();
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("cart:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Deletes the clicked item, but only if it belongs to the session order. It then recomputes
    /// the total and redirects to /my-cart so the whole page reloads, matching the full postback
    /// that rptOrder_ItemDataBound registers for the remove link.
    /// </summary>
    protected void lnkRemove_Click(object sender, EventArgs e)
    {
        oOrderItems _orderItem = new oOrderItems();

        try
        {
            int recId = int.Parse(((LinkButton)sender).CommandArgument);
            if (recId > 0)
            {
                //get the orderitem 
                foreach (oOrderItems _oitem in xData.GetTypedByCriteriaSpecific("recId", typeof(oOrderItems), "recId,orderId", recId.ToString() + "," + CurrentOrderId().ToString()))
                {
                    _orderItem = _oitem;
                    break;
                }

                if (_orderItem.recId > 0 && xData.DeleteTyped("recId", _orderItem.recId.ToString(), typeof(oOrderItems)))
                {
                    RefreshOrder(_orderItem.orderId);
                    upCart.Update();
                    Response.Redirect("/my-cart", false);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("cart:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Goes back to the page remembered in Page_Load, or to /home when none was stored.
    /// </summary>
    protected void btnContinue_Click(object sender, EventArgs e)
    {
        try
        {
            if (utils.verifySession("page"))
                Response.Redirect(Session["page"].ToString(), false);
            else
                Response.Redirect("/home", false);
        }
        catch (Exception ex)
        {
            exception.HandleException("cart:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }


    /// <summary>
    /// For each bound row, wires the update button to btnUpdate_Click as an async postback and the
    /// remove link to lnkRemove_Click as a full postback. A missing control in a row is skipped.
    /// </summary>
    protected void rptOrder_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        try
        {
            // A ScriptManager must exist on the page, because the registrations below call it.
            ScriptManager scriptManager = ScriptManager.GetCurrent(this.Page);
            Repeater informationDisplayRepeater = (Repeater)sender;
            RepeaterItem item = e.Item;

            Button btnUpload = (item.FindControl("lnkUpdate") as Button);
            LinkButton btnRemove = (item.FindControl("lnkRemove") as LinkButton);

            if (btnUpload != null)
            {
                btnUpload.Click += new EventHandler(btnUpdate_Click);
                scriptManager.RegisterAsyncPostBackControl(btnUpload);
            }

            if (btnRemove != null)
            {
                btnRemove.Click += new EventHandler(lnkRemove_Click);
                scriptManager.RegisterPostBackControl(btnRemove);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("cart:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }



    /// <summary>
    /// Works only when a user is in session and saving the form values into that user succeeds. It
    /// then builds the order reference and the HTML item table and mails the admin. Only if that
    /// send succeeds does it mail the user, mark the order sent and save it. An empty cart or a
    /// failed admin mail shows a message instead.
    /// </summary>
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        oUser _user = new oUser();
        StringBuilder sbOrderTable = new StringBuilder();

        try
        {
            if (utils.verifySession("user"))
            {
                _user = (oUser)Session["user"];

                SaveUserValues(ref _user);

                if (xData.UpdateTyped("recId", _user.recId.ToString(), typeof(oUser), _user, "pal_", true))
                {
                    string webName = handler.ReturnSetup(false).code;

                    //setup order ref - has to be monitored
                    oOrder _order = new oOrder();
                    foreach (oOrder _o in xData.GetTypedByCriteriaSpecific("recId", typeof(oOrder), "userId,orderSent", _user.recId + ",0"))
                    {
                        _order = _o;
                        break;
                    }

                    // The reference is site code, colon, today's date, user id and one more than
                    // the user's order count. For code ABC, user 42 and 3 stored orders (including
                    // this open one), it is "ABC:yyyy-MM-dd.42.4".
                    _order.orderRef = webName + ":" + DateTime.Now.ToString("yyyy-MM-dd") + "." + _user.recId.ToString() + "." + (xData.GetTypedByCriteriaSpecific("recId", typeof(oOrder), "userId", _user.recId.ToString()).Count + 1).ToString();

                    //get the order items for this order
                    ArrayList itemList = xData.FetchProductOrderItems(_order.recId, false);

                    if (itemList.Count > 0)
                    {
                        // build the mail
                        sbOrderTable.Append("<table cellpadding=\"5\" cellspacing=\"0\" border=\"0\" width=\"100%\">");

                        sbOrderTable.Append("<thead><tr>");
                        sbOrderTable.Append("<th></th>");
                        sbOrderTable.Append("<th>Name</th>");
                        sbOrderTable.Append("<th>Price</th>");
                        sbOrderTable.Append("<th>Qty</th>");
                        sbOrderTable.Append("<th>Total</th>");
                        sbOrderTable.Append("</tr></thead>");

                        foreach (oProductOrder _orderItem in itemList)
                        {
                            sbOrderTable.Append("<tr>");
                            // {WebAddress} stays in the table as a placeholder. It is resolved
                            // only after the table is inserted into the mail body.
                            sbOrderTable.Append("<td><img src='{WebAddress}/upload/products/thumb/" + _orderItem.fileName + "' width=\"100\" height=\"69\" /></td>");
                            sbOrderTable.Append("<td>" + _orderItem.name + "</td>");
                            sbOrderTable.Append("<td>" + _orderItem.priceDisplay + "</td>");
                            sbOrderTable.Append("<td>" + _orderItem.qty + "</td>");
                            sbOrderTable.Append("<td>" + _orderItem.totalDisplay + "</td>");
                            sbOrderTable.Append("</tr>");
                        }
                        sbOrderTable.Append("</table>");

                        string helpDeskMailTo = ConfigurationManager.AppSettings["admin"];
                        oEmail email = new oEmail();
                        string emailBody = string.Empty;
                        string emailSubject = string.Empty;
                        //get the email template -which is grid
                        foreach (oTemplate template in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateTypeId", ((int)pNums.TemplateType.User).ToString()))
                            if (template.templateName.ToLower().Contains("quote"))
                            {
                                // The first User-type template whose name contains "quote", in any
                                // case, supplies the body. With none, the body stays empty.
                                emailBody = template.templateContent;
                                emailSubject = template.templateName;
                                break;
                            }

                        // Field codes from the user are merged first, then those from the order.
                        // The {orderItems} placeholder is replaced separately afterwards.
                        utils.MergeHTMData(ref emailBody, utils.BuildFieldCodeList((object)_user, false));
                        utils.MergeHTMData(ref emailBody, utils.BuildFieldCodeList((object)_order, false));

                        emailBody = emailBody.Replace("{orderItems}", sbOrderTable.ToString());
                    
                        // Root-relative image and upload paths become absolute, using the WebAddy
                        // setting, so they resolve when the mail is opened outside the site.
                        emailBody = emailBody.Replace("src=\"/images", "src=\"" + ConfigurationManager.AppSettings["WebAddy"] + "/images");
                        emailBody = emailBody.Replace("src=\"/upload", "src=\"" + ConfigurationManager.AppSettings["WebAddy"] + "/upload");
                        // This replace runs after the table is inserted, so the {WebAddress}
                        // placeholders inside the item rows are filled in too.
                        emailBody = emailBody.Replace("{WebAddress}", ConfigurationManager.AppSettings["WebAddy"]);
                        email = new oEmail();
                        email.fromAddress = ConfigurationManager.AppSettings["from"];
                        email.bccAddress = ConfigurationManager.AppSettings["bcc"];
                        email.toAddress = helpDeskMailTo;
                        email.Subject = webName + "- Quote Request [" + _order.orderRef + "]";
                        email.Body = emailBody;

                        //setup email notification 
                        if (communication.SendAnEmail(email, ""))
                        {

                            //send email to user - with are we the user?
                            email = new oEmail();
                            // The customer copy uses the first Custom-type "quote" template and
                            // goes to the user's email. Its send result is not checked before the
                            // order is closed.
                            string emailBodyUser = string.Empty;
                            string emailSubjectUser = string.Empty;
                            //get the email template -which is grid
                            foreach (oTemplate template in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateTypeId", ((int)pNums.TemplateType.Custom).ToString()))
                                if (template.templateName.ToLower().Contains("quote"))
                                {
                                    //overwrite email body with custom template
                                    emailBodyUser = template.templateContent;
                                    emailSubjectUser = template.templateName;
                                    break;
                                }

                            utils.MergeHTMData(ref emailBodyUser, utils.BuildFieldCodeList((object)_user, false));
                            utils.MergeHTMData(ref emailBodyUser, utils.BuildFieldCodeList((object)_order, false));

                            emailBodyUser = emailBodyUser.Replace("{orderItems}", sbOrderTable.ToString());
                           
                            emailBodyUser = emailBodyUser.Replace("src=\"/images", "src=\"" + ConfigurationManager.AppSettings["WebAddy"] + "/images");
                            emailBodyUser = emailBodyUser.Replace("src=\"/upload", "src=\"" + ConfigurationManager.AppSettings["WebAddy"] + "/upload");
                            emailBodyUser = emailBodyUser.Replace("{WebAddress}", ConfigurationManager.AppSettings["WebAddy"]);
                            email.fromAddress = ConfigurationManager.AppSettings["from"];
                            email.bccAddress = ConfigurationManager.AppSettings["bcc"];
                            email.toAddress = _user.email;
                            email.Subject = webName + "- Quote Request [" + _order.orderRef + "]";
                            email.Body = emailBodyUser;

                            //setup email notification 
                            communication.SendAnEmail(email, "");

                            // Once marked sent, this order is no longer found as open. The next
                            // Page_Load creates a new one, and RefreshOrder below takes the sent
                            // branch and clears the grid.
                            _order.orderSent = true;
                            _order.dateSent = DateTime.Now;

                            //save the order
                            if (xData.UpdateTyped("recId", _order.recId.ToString(), typeof(oOrder), _order))
                            {
                                RefreshOrder(_order.recId);
                                upCart.Update();
                                pnlResultOrder.Visible = true;
                                upCart.Update();
                            }
                        }
                        else
                        {
                            lblCartResult.Visible = true;
                            lblCartResult.Text = "Quote Request failed to email.";
                        }
                    }
                    else
                    {
                        lblCartResult.Visible = true;
                        lblCartResult.Text = "You need items in your cart to request a quote.";
                    }
                }
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("cart:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }

    }
    /// <summary>
    /// Enables and styles the submit button to follow the terms checkbox, giving the same look that
    /// PopulateUserValues sets for terms already accepted.
    /// </summary>
    protected void chkTerms_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            if (chkTerms.Checked)
            {
                btnSubmit.Enabled = true;
                btnSubmit.CssClass = "btn btn-success";
            }
            else
            {
                btnSubmit.Enabled = false;
                btnSubmit.CssClass = "btn";
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("cart:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
