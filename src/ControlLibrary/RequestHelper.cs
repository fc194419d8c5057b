/*
 * Makes one asynchronous HttpWebRequest per MakeRequest call and reports the outcome through
 * OnRequestComplete, raised from EndResponse, the BeginGetResponse callback. RequestEventArg
 * carries either the response stream with a null error or the caught exception with a null stream.
 */
using System;
using System.Net;
using System.IO;

namespace ControlLibrary
{
    public class RequestEventArg : EventArgs
    {
        private Exception _error;
        public Exception Error
        {
            get
            {
                return _error;
            }
        }

        private Stream _result;
        public Stream Result
        {
            get
            {
                return _result;
            }
        }
        public RequestEventArg(Exception error, Stream result)
        {
            _error = error;
            _result = result;
        }
    }
public class RequestHelper    {

    public event EventHandler<RequestEventArg> OnRequestComplete;

    /// <summary>
    /// Overwritten by each MakeRequest and not in the event arguments, so handlers read it from the
    /// sender; with two requests pending on one instance it holds the later state.
    /// </summary>
    public object UserState { get; set; }
    

    public void MakeRequest(string url, object userState)
    {
        this.UserState = userState;
        HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
        request.UserAgent = "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.2; WOW64; Trident/6.0)";
        // The request travels as the async state so EndResponse can finish it.
        request.BeginGetResponse(EndResponse, request);
    }
    void EndResponse(IAsyncResult asyncResult)
    {
        var requestData = asyncResult.AsyncState as HttpWebRequest;
        
        try
        {
            HttpWebResponse response = (HttpWebResponse)requestData.EndGetResponse(asyncResult);
            if (response != null)
            {
                Stream str = response.GetResponseStream();
                if (OnRequestComplete != null)
                {
                    this.OnRequestComplete(this, new RequestEventArg(null, str));
                }
            }
        }
        catch (WebException ex)
        {
            if (OnRequestComplete != null)
            {
                this.OnRequestComplete(this, new RequestEventArg(ex, null));
            }
        }
        catch (Exception ex)
        {
            // Any other exception is reported the same way as a WebException.
            if (OnRequestComplete != null)
            {
                this.OnRequestComplete(this, new RequestEventArg(ex, null));
            }
        }
    }
}
}
