/*
 * Persists a member's cart. The user id comes from the CH_userid value of the cookie named by the
 * CookieName setting. For each queued product id, the cart row's Quantity goes up by one; if no
 * row exists, one is inserted with the name, image and price copied from the approved product.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;
using CF;
using RALTAFEN.ProductPages;

/// <summary>
/// 会员的购物车：Save 把加入的商品存进 YXShop_Cart
/// </summary>
public class ProfileCommon
{
    public List<string> ShoppingCart = new List<string>();

    public void Save()
    {
        // A missing cookie throws NullReferenceException here.
        string UserID = HttpContext.Current.Request.Cookies[ProductCMS.GetCookieName()].Values["CH_userid"];
        YX_sql exsql = new YX_sql();
        exsql.Open();
        try
        {
            foreach (string id in ShoppingCart)
            {
                SqlCommand cmd = new SqlCommand("update YXShop_Cart set Quantity=Quantity+1 where ProductId=@ProductId and ShopUserID=@ShopUserID", exsql.con);
                cmd.Parameters.AddWithValue("@ProductId", id);
                cmd.Parameters.AddWithValue("@ShopUserID", UserID);
                // Zero updated rows means the cart row is absent. The insert copies only a
                // YX_Veri=1 product, so an unknown or unapproved id adds nothing. An id listed
                // twice counts twice.
                if (cmd.ExecuteNonQuery() == 0)
                {
                    cmd.CommandText = "insert into YXShop_Cart (ProductId,ShopUserID,ProductName,ProductImage,Price,Quantity)"
                        + " select YX_ID,@ShopUserID,YX_ProductName,YX_Spic,YX_ProPrice,1 from YX_Product where YX_Veri=1 and YX_ID=@ProductId";
                    cmd.ExecuteNonQuery();
                }
            }
        }
        finally
        {
            exsql.Close();
        }
    }
}
