/*
 * Renders the signed-in user's shopping cart page and answers the cart's in-page requests, which
 * carry an Option form field. Page_Load first requires the login cookie's CH_userid to match the
 * session's. It then does one of three things: runs a delete or quantity edit and ends the
 * response with only the refreshed cart HTML; adds a query-string item to the profile cart and
 * redirects; or renders the full "Cartlist" template. Cart rows come from the YXShop_Cart table,
 * keyed by the cookie's user id. ShoppingCartControl builds the HTML fragment used both in the
 * full page and in the in-page replies.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Text;
using Discuz.Forum;
using Discuz.Entity;
using Discuz.Common;
using DrabeTra;
using Discuz.Config;
using CF.DataBase;
using CF;
using RALTAFEN.ProductPages;

public partial class CartList : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // The visitor must have the site cookie and a session CH_userid, and the two ids must be
        // equal. Every later query reads the user id from the cookie, so this check is what ties
        // those queries to the session.
        if (Request.Cookies[ProductCMS.GetCookieName()] == null || Session["CH_userid"] == null
            || Request.Cookies[ProductCMS.GetCookieName()].Values["CH_userid"] != (string)Session["CH_userid"])
        {
            DrabeTra.DrabeTra_fc.Show_Msg("请先登录", "../Yx_VipLogin.aspx");
            // Response.End stops the page here, so nothing below runs for a visitor who is not
            // logged in.
            Response.End();
        }

        if (!IsPostBack)
        {



            ProfileCommon profile = new ProfileCommon();
            string id_Code = Request.QueryString["addItem"];

         

            // A non-empty Option field marks an in-page request. The reply body is only what the
            // chosen handler writes, because Response.End at the end of this branch skips the
            // template rendering below.
            if (Request.Form["Option"] != null && !Request.Form["Option"].Trim().Equals(""))
            {
                string Option = Request.Form["Option"].Trim();
                
                switch (Option)
                {
                    // SubmitOrders writes nothing, so its reply is empty.
                    case "SubmitOrders":
                        break;
                    case "del":
                        // PI holds the ProductId of the row to delete; if the field is missing,
                        // Trim throws.
                        string PIDC = Request.Form["PI"].Trim();

                        DelShoppCart(PIDC);
                        break;
                    case "Edits":
                        string PIC = Request.Form["proID"].Trim();
                        string PCount = Request.Form["count"].Trim();
                        ShoppCartMod(PCount,PIC);
                        break;
                }
                Response.End();

            }

            else
            {


            // addItem puts a product id into the profile's ShoppingCart and saves it. The page
            // then redirects to itself without the query string, so reloading the result does not
            // add the item again.
            if (!string.IsNullOrEmpty(id_Code))
            {
                profile.ShoppingCart.Add(id_Code);
                profile.Save();
               

                Response.Redirect("~/CartList.aspx", true);
            }


            }
        }
         // On the full-page path, the "Cartlist" template goes through the user-tag, HTML-tag and
         // static-tag passes in that order before the placeholders are filled.
         string temp = "";
        StringBuilder sb = new StringBuilder();

        DrabeTra_CMS yl = new DrabeTra_CMS();
        temp = yl.GetAllTag("Cartlist");
        //最先解析/**/替换符
        temp = yl.GetUserTag(temp);
        //替换XML部分（对HTML形式的XML）
        temp = yl.ReplaceHtmlTag(temp);
       
        //替换自定义的字段包含数据库里面的自定义包
        temp = yl.GetStaticTag(temp);

        sb.Append(temp);
        //替换各种所需要的标识符
        sb.Replace("{$Hope_Context$}", "");
        sb.Replace("{$Hope_Brand$}", "");
        sb.Replace("{$Hope_Type$}", "购物车_");
        sb.Replace("{$Hope_Skin$}", yl.SitSkinName());
        // {$CartList$} receives the same fragment that delete and edit requests return.
        sb.Replace("{$CartList$}", ShoppingCartControl());
        // Response.Clear discards anything already buffered, so only the rendered template is
        // sent.
        Response.Clear();
        Response.Write(sb.ToString());


    }


    /// <summary>
    /// Deletes one product from the current user's cart and writes back the re-rendered cart.
    /// Single quotes are doubled in both values so they stay inside the SQL string literals.
    /// </summary>
    private void DelShoppCart(string id)
    {
        string UserID = Request.Cookies[ProductCMS.GetCookieName()].Values["CH_userid"];
                    SQLHelper exesql = new SQLHelper();
                    StringBuilder sql = new StringBuilder();
                    sql.AppendFormat("DELETE FROM YXShop_Cart WHERE ProductId ='{0}' and ShopUserID ='{1}'", id.Replace("'", "''"), UserID.Replace("'", "''"));
                    exesql.ExecScalar(sql.ToString());
        Response.Write(ShoppingCartControl());
                               
    }
    /// <summary>
    /// Changes a cart quantity after checking stock. ProCount is normalised by InputText (at most
    /// 10 characters) and must parse as an int, otherwise nothing changes. A positive quantity is
    /// saved only when it does not exceed YX_KcNum of a verified product (yx_veri=1): with stock 5,
    /// a request of 3 or 5 is saved and 6 is ignored. Zero or a negative value deletes the row. The
    /// cart HTML is written back in every case.
    /// </summary>
    private void ShoppCartMod(string ProCount, string ProID)
    {
        YX_sql exsql = new YX_sql();
        int RegQuantity = 0;
        if (int.TryParse(InputText(ProCount, 10), out RegQuantity))
        {
            if (RegQuantity > 0)
            {
                int KcNum = 0;
                int ProductID = 0;
                // A ProID that is not a number parses to 0. That matches no product, so KcNum
                // stays 0 and no positive quantity is saved.
                int.TryParse(ProID, out ProductID);
                string qr = "select YX_KcNum from yx_product where yx_veri=1 and yx_id=" + ProductID;
                SqlDataReader dr = exsql.Re_dr(qr);

                if (dr.Read())
                {
                    KcNum = System.Convert.ToInt32(dr["YX_KcNum"].ToString());
                }
                dr.Close();
                exsql.Close();
                if (KcNum > RegQuantity)
                {
                    UpQuantity(ProID, RegQuantity.ToString());
                }
                else if (KcNum == RegQuantity)
                {
                    UpQuantity(ProID, KcNum.ToString());
                }
            }
            else if (RegQuantity <= 0)
            {
                
                DQuantity(ProID);
            }

        }

        Response.Write(ShoppingCartControl());
    }

    /// <summary>
    /// 修改购物车数量
    /// </summary>
    public void UpQuantity(string ProID, string ProCount)
    {

        // ProCount is only passed here as the text of a parsed int, so it goes into the SQL
        // unquoted, while the id values are quoted with doubled single quotes.
        string UserID = Request.Cookies[ProductCMS.GetCookieName()].Values["CH_userid"];
        SQLHelper exesql = new SQLHelper();
        StringBuilder sql = new StringBuilder();
        sql.AppendFormat("update YXShop_Cart set Quantity={0} where ProductId ='{1}' and ShopUserID ='{2}'", ProCount, ProID.Replace("'", "''"), UserID.Replace("'", "''"));
        exesql.ExecSQL(sql.ToString());
    }



    /// <summary>
    /// 删除购物车数量
    /// </summary>
    public void DQuantity(string ProID)
    {
        // Removes the product row from the current user's cart. It uses the same query as
        // DelShoppCart but writes nothing back, since ShoppCartMod writes the cart afterwards.
        string UserID = Request.Cookies[ProductCMS.GetCookieName()].Values["CH_userid"];
        SQLHelper exesql = new SQLHelper();
        StringBuilder sql = new StringBuilder();
     
            sql.AppendFormat("DELETE FROM YXShop_Cart WHERE ProductId ='{0}' and ShopUserID ='{1}'", ProID.Replace("'", "''"), UserID.Replace("'", "''"));
     

        exesql.ExecSQL(sql.ToString());

    }


     /// <summary>
     /// Normalises free text in this order: trims it, cuts it to maxLength characters, collapses
     /// whitespace runs to one space, turns br and p tags into newlines and &amp;nbsp; into spaces,
     /// strips any remaining tags, and doubles single quotes. A null argument throws on Trim, and
     /// all-whitespace input returns an empty string. Example: " 12 " with maxLength 10 becomes
     /// "12".
     /// </summary>
     public static string InputText(string text, int maxLength)
        {
            text = text.Trim();
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            if (text.Length > maxLength)
                text = text.Substring(0, maxLength);

            text = Regex.Replace(text, @"[\s]{2,}", " ");
            text = Regex.Replace(text, @"(<[b|B][r|R]/*>)+|(<[p|P](.|\n)*?>)", "\n");
            text = Regex.Replace(text, @"(\s*&[n|N][b|B][s|S][p|P];\s*)+", " ");
            text = Regex.Replace(text, @"<(.|\n)*?>", string.Empty);
            text = text.Replace("'", "''");

            return text;
        }

   /// <summary>
   /// Reads every cart row for the cookie's user id; callers use the table at index 0.
   /// </summary>
   public DataSet SShoppingCart()
    {
        string UserID = Request.Cookies[ProductCMS.GetCookieName()].Values["CH_userid"];
        SQLHelper exesql = new SQLHelper();
        StringBuilder sql = new StringBuilder();
        sql.AppendFormat("select * from YXShop_Cart where ShopUserID='{0}'", UserID.Replace("'", "''"));
        return exesql.GetDataSet(sql.ToString());
    }


   /// <summary>
   /// Builds the cart markup with one ul per row: a checkbox carrying ProductId, the image prefixed
   /// with the site URL, the name, price, points, an editable quantity and a line total. An empty
   /// cart yields a message linking back to Default.aspx.
   /// </summary>
   public string ShoppingCartControl()
    {
        StringBuilder temp = new StringBuilder();
        DataSet ds = SShoppingCart();
        if (ds.Tables[0].Rows.Count > 0)
        {


            temp.Append("<div id=\"ShopInfo\">");
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                temp.Append("<ul class=\"shop4\">");
                temp.Append("<li class=\"shop4-1\"><input type=\"checkbox\" name=\"ShoppCartID\" value=\"" + ds.Tables[0].Rows[i]["ProductId"].ToString() + "\"></li>");
                temp.Append("<li class=\"shop4-2\"><img src=\"" + new DrabeTra_CMS().Hope_SitUrl + ds.Tables[0].Rows[i]["ProductImage"].ToString() + "\" width=\"83px\" height=\"60px\"></li>");
                temp.Append("<li class=\"shop4-3\">" + ds.Tables[0].Rows[i]["ProductName"].ToString() + "</li>");
                temp.Append("<li class=\"shop4-4\"><span style=\"color:#FF6600; font-weight:700\">" + ds.Tables[0].Rows[i]["Price"].ToString() + "</span></li><li class=\"shop4-8\"><span style=\"color:#FF6600; font-weight:700\">");


                string Integral = "";
                // A NeedIntegral of "0" is shown as a blank cell; any other value is shown as is.
                if (ds.Tables[0].Rows[i]["NeedIntegral"].ToString() != "0")
                {
                    Integral = ds.Tables[0].Rows[i]["NeedIntegral"].ToString();
                }

                temp.Append(Integral + "</span></li>");
                // On blur, the box calls the page script UpdataShoppCart with the typed value and
                // the row's ProductId.
                temp.Append("<li class=\"shop4-6\"><input type=\"text\" style=\"width:36px\" value=\"" + ds.Tables[0].Rows[i]["Quantity"].ToString() + "\" onBlur=\"UpdataShoppCart(this.value,'" + ds.Tables[0].Rows[i]["ProductId"].ToString() + "')\"></input></li>");
                // The line total is Price times Quantity: price 12.50 and quantity 3 give 37.50. A
                // non-numeric value in either column throws.
                temp.Append("<li class=\"shop4-7\"><span style=\"color:#FF6600; font-weight:700\">"+ (Convert.ToDecimal(ds.Tables[0].Rows[i]["Price"].ToString()) * Convert.ToInt32(ds.Tables[0].Rows[i]["Quantity"].ToString()))+"</span></li>");


                temp.Append("</ul>");
            }
            temp.Append("</div>");
            temp.Append("<ul class=\"shop5\">");
           
            temp.Append("<li>");
            temp.Append("<input type=\"button\" value=\"删除\" onclick=\"AbuthDle()\" /></li>");
            temp.Append("<li style=\"text-align:right;width:90%\"><a href=\"Default.aspx\">");
            temp.Append("<img src='images/shop_bt2.jpg' border=\"0\"></a>&nbsp;&nbsp;<a href=\"" + new DrabeTra_CMS().Hope_SitUrl + "CartBasket.aspx\"><img src='images/shop_bt3.jpg' border=\"0\"></a></li>");

            temp.Append("</ul>");


        }
        else
        {
            temp.Append("<br><br><div style=\"height:24px;width:100%; text-align:center;float:right\">您的购物车还没有商品，请<a href='Default.aspx'>返回</a>购买商品</span></div>");
        }
        
        return temp.ToString();
    }



}
