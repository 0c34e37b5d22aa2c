#!/usr/bin/env bash
# Starts the site as make run does, on a fresh database, tries each page's jobs through HTTP, then stops it.
cd "$(dirname "$0")/.."
tmp=$(mktemp -d)
db=$tmp/shop.db
./run.sh "$db" > "$tmp/site.log" 2>&1 &
site=$!
trap 'kill $site; wait $site; rm -rf "$tmp"' EXIT
B=http://127.0.0.1:8080
for i in $(seq 90); do curl -sf $B/moveclass.aspx > /dev/null && break; sleep 1; done
passed=0 failed=0
t() { if "$1"; then passed=$((passed + 1)); echo "ok   $1"; else failed=$((failed + 1)); echo "FAIL $1"; fi; }
has() { for s in "${@:2}"; do grep -qF -- "$s" <<< "$1" || { echo "  missing: $s"; return 1; }; done; }
lacks() { for s in "${@:2}"; do ! grep -qF -- "$s" <<< "$1" || { echo "  unexpected: $s"; return 1; }; done; }
sql() { sqlite3 "$db" "$1"; }
login() { curl -s -c "$tmp/$1" -d "UserName=$1&PassWord=$2" $B/Yx_VipLogin.aspx; }
cart() { curl -s -b "$tmp/$1" "${@:2}" $B/CartList.aspx; }

# shop: pieces, tags, labels and marks go through the whole pipeline; unverified products stay out.
shop_page() {
  local p=$(curl -s $B/shop.aspx)
  has "$p" '<title>品牌商城-' 'href="/Skin/Default/style.css"' '<div class="head">' '<a href="/news.aspx">' \
    '客服电话 400-800-1234</div>' '真丝围巾' '紫砂茶壶' 'src="/images/pro2.jpg"' '新店开业' '团购满十件起订' &&
    lacks "$p" '未审核样品' '/*' '{$' 'Hope:'
}
news_page() {
  local a=$(curl -s $B/news.aspx) b=$(curl -s "$B/news.aspx?ClassID=2")
  has "$a" '<title>新闻_' '<div class="head">' '真丝围巾' && [ "$a" = "$b" ] && lacks "$a" '未审核样品' '{$'
}
messages_page() {
  local p=$(curl -s $B/Messages.aspx)
  has "$p" '<title>留言_' '新店开业' '紫砂茶壶' '客服电话' && lacks "$p" '{$' 'Hope:'
}
moveclass_page() { [ "$(curl -s -o /dev/null -w '%{http_code}' $B/moveclass.aspx)" = 200 ]; }

# a cart cookie that sign-in did not issue in this session counts as signed out
signed_out_cart_goes_to_login() {
  local out="<script>alert('请先登录');location.href='../Yx_VipLogin.aspx';</script>"
  login guest guest > /dev/null && sed -i 's/CH_userid=2/CH_userid=1/' "$tmp/guest"
  [ "$(curl -s $B/CartList.aspx)" = "$out" ] && [ "$(curl -s -b 'ShopUser=CH_userid=1' $B/CartList.aspx)" = "$out" ] &&
    [ "$(cart guest)" = "$out" ]
}
sign_in() {
  local bad=$(curl -s -i -d 'UserName=demo&PassWord=nope' $B/Yx_VipLogin.aspx)
  has "$bad" '用户名或密码错误' && lacks "$bad" 'ShopUser=' &&
    has "$(curl -s -i -d 'UserName=demo&PassWord=demo123' $B/Yx_VipLogin.aspx)" 'Set-Cookie: ShopUser=CH_userid=1' 'Location: /CartList.aspx'
}
add_to_cart() {
  login demo demo123 > /dev/null
  has "$(cart demo)" '您的购物车还没有商品' &&
    has "$(cart demo -i -G -d addItem=1)" 'Location: /CartList.aspx' && cart demo -G -d addItem=1 > /dev/null &&
    cart demo -G -d addItem=3 > /dev/null && cart demo -G -d addItem=x > /dev/null &&
    has "$(cart demo)" '<div id="CartBox"><div id="ShopInfo">' '真丝围巾' 'src="/images/pro1.jpg"' '128.5' 'value="2"' '257' &&
    [ "$(sql "select count(*) from YXShop_Cart")" = 1 ] &&
    login guest guest > /dev/null && cart guest -G -d addItem=2 > /dev/null &&
    has "$(cart guest)" '紫砂茶壶' && lacks "$(cart guest)" '真丝围巾'
}
# product 2 has a stock of 2
edit_quantity_follows_stock() {
  login demo demo123 > /dev/null && cart demo -G -d addItem=2 > /dev/null
  q() { cart demo -d "Option=Edits&proID=2&count=$1" > "$tmp/reply"; sql "select Quantity from YXShop_Cart where ShopUserID='1' and ProductId=2"; }
  [ "$(q 1)" = 1 ] && has "$(cat "$tmp/reply")" '<div id="ShopInfo">' && [ "$(q 2)" = 2 ] && [ "$(q 3)" = 2 ] &&
    [ "$(q abc)" = 2 ] && [ "$(q 0)" = "" ] && lacks "$(cat "$tmp/reply")" '紫砂茶壶'
}
delete_from_cart() {
  login demo demo123 > /dev/null && cart demo -G -d addItem=2 > /dev/null
  local p=$(cart demo -d 'Option=del&PI=2')
  lacks "$p" '紫砂茶壶' '<html' && [ "$(sql "select count(*) from YXShop_Cart where ProductId=2 and ShopUserID='1'")" = 0 ]
}

group_buy_shows_product() {
  has "$(curl -s "$B/TanGou.aspx?YX_MID=1")" '<h2>真丝围巾</h2>' 'src="/images/pro1.jpg"' 'BM001' '128.5' '杭州真丝' 'name="ID" value="1"' &&
    has "$(curl -s "$B/TanGou.aspx?YX_MID=2")" '<h2>紫砂茶壶</h2>' 'BM002' '宜兴原矿'
}
group_buy_order() {
  local p=$(curl -s "$B/TanGou.aspx?YX_MID=2" -d 'Flag=Save&ID=2' --data-urlencode info=红色 -d 'buy_num=10&holp_price=300' \
    --data-urlencode com_name=杭州公司 --data-urlencode lianxiren=张三 -d 'mail=a@b.cn&tel=0571&zip=310000' \
    --data-urlencode address=西湖路1号 --data-urlencode beizhu=尽快)
  has "$p" "alert('谢谢你订购')" '<h2>紫砂茶壶</h2>' &&
    [ "$(sql 'select * from TanGou')" = '红色|10|300|杭州公司|张三|a@b.cn|0571|310000|西湖路1号|尽快|2' ]
}
group_buy_order_branches() {
  curl -s "$B/TanGou.aspx?YX_MID=1" -d 'Flag=Save&ID=1&buy_num=3' > /dev/null
  local p=$(curl -s "$B/TanGou.aspx?YX_MID=1" -d 'Flag=Save&ID=1&buy_num=many')
  has "$p" 'Input string was not in a correct format' && lacks "$p" '谢谢你订购' &&
    [ "$(sql 'select ProInfo, Plany_Num from TanGou where Pro_ID=1')" = '没有选择|3' ]
}

for test in shop_page news_page messages_page moveclass_page signed_out_cart_goes_to_login sign_in add_to_cart \
  edit_quantity_follows_stock delete_from_cart group_buy_shows_product group_buy_order group_buy_order_branches; do t $test; done
[ $failed = 0 ] || cat "$tmp/site.log"
echo "$passed passed, $failed failed"
[ $failed = 0 ]
