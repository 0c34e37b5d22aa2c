<%@ Page Language="C#" AutoEventWireup="true" Inherits="shop" %>
