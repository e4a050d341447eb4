<%-- Stand-in for the online GarbeBex subscription service: its Folder web service (class in Services.cs). --%>
<%@ WebService Language="C#" Class="SyncService.FolderWebService, SyncService" %>
