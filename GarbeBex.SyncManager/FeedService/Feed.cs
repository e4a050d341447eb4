using System.ComponentModel;
using System.Web.Services;

namespace GarbeBex.SyncManager.FeedService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void GetFeedInfoSummaryFromXmlUrlCompletedEventHandler(object sender, GetFeedInfoSummaryFromXmlUrlCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void GetNewsCompletedEventHandler(object sender, GetNewsCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void MarkReadCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void MarkFeedsReadCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
}
