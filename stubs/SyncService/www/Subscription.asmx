<%-- Stand-in for the online GarbeBex subscription service: its Subscription web service (class in Services.cs). --%>
<%@ WebService Language="C#" Class="SyncService.SubscriptionWebService, SyncService" %>
