<%-- Stand-in for the online GarbeBex subscription service: its Feed web service (class in Services.cs). --%>
<%@ WebService Language="C#" Class="SyncService.FeedWebService, SyncService" %>
