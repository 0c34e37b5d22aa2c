<%@ Page Language="C#" AutoEventWireup="true" Inherits="moveclass" %>
