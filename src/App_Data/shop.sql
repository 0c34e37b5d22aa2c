-- The shop's database, for SQL Server and SQLite alike, with a few rows of seed data.
CREATE TABLE YX_Product (YX_ID int PRIMARY KEY, YX_BMa varchar(50), YX_Spic varchar(200), YX_ProductName varchar(100),
  YX_ProCon varchar(4000), YX_ProDw varchar(20), YX_ProPrice decimal(10, 2), YX_KcNum int, YX_Veri int);
CREATE TABLE YXShop_Cart (ProductId int, ShopUserID varchar(50), ProductName varchar(100), ProductImage varchar(200),
  Price decimal(10, 2), NeedIntegral int DEFAULT 0, Quantity int);
CREATE TABLE TanGou (ProInfo varchar(50), Plany_Num int, Plany_Price varchar(50), ComPany_Name varchar(50),
  ComPany_Person varchar(50), ComPany_Email varchar(50), ComPany_Tel varchar(50), ComPany_Post varchar(50),
  ComPany_ddr varchar(50), Content varchar(500), Pro_ID int);
CREATE TABLE YX_Label (LabelName varchar(50), LabelContent varchar(4000));
CREATE TABLE YX_Article (YX_ID int PRIMARY KEY, YX_Title varchar(200), YX_Content varchar(4000));
CREATE TABLE YX_User (YX_UserID int PRIMARY KEY, YX_UserName varchar(50), YX_PassWord varchar(50));

INSERT INTO YX_Product VALUES (1, 'BM001', 'images/pro1.jpg', '真丝围巾', '杭州真丝，手工卷边。', '条', 128.5, 20, 1);
INSERT INTO YX_Product VALUES (2, 'BM002', 'images/pro2.jpg', '紫砂茶壶', '宜兴原矿紫砂。', '把', 360, 2, 1);
INSERT INTO YX_Product VALUES (3, 'BM003', 'images/pro3.jpg', '未审核样品', '尚未审核。', '件', 9.9, 5, 0);
INSERT INTO YX_Article VALUES (1, '新店开业', '本店今日开业，全场八折。');
INSERT INTO YX_Article VALUES (2, '团购须知', '团购满十件起订。');
INSERT INTO YX_Label VALUES ('Hope_Tel', '客服电话 400-800-1234');
-- members: demo (password demo123) and guest (password guest)
INSERT INTO YX_User VALUES (1, 'demo', '62CC2D8B4BF2D8728120D052163A77DF');
INSERT INTO YX_User VALUES (2, 'guest', '084E0343A0486FF05530DF6C705C8BB4');
