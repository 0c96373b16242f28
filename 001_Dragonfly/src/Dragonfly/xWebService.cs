/*
 * Builds a request URL from a base address and query parameters, then sends it either as a GET or
 * as a form-encoded POST. Calls go BeginRequest first, then AddParam or AddSecret as needed, then
 * one of the send methods. The builder and the request are instance state that each call reuses. A
 * POST stores its body and callback in fields for the asynchronous stream callback to pick up.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Globalization;

namespace Dragonfly
{
  public class xWebService
  {
    public string Secret;

    StringBuilder _stringBuilder;
    HttpWebRequest _webRequest;
    Stream _stream;

    bool _isFirstParam = true;

    AsyncCallback _postCallback;
    string _postData;

    public xWebService()
    {
      _stringBuilder = new StringBuilder();
    }
    public void BeginRequest(string url)
    {
      // Clears the previous URL and resets the separator so the next parameter starts with '?'.
      _stringBuilder.Remove(0, _stringBuilder.Length);
      _stringBuilder.Append(url);
      _isFirstParam = true;
    }
    public void AddParam(string key, string value)
    {
      // A null or empty key or value drops the whole parameter, so an empty string is never sent.
      if ((string.IsNullOrEmpty(key)) || (string.IsNullOrEmpty(value))) { return; }

      if (_isFirstParam) {_stringBuilder.Append("?"); _isFirstParam = false; }
      else { _stringBuilder.Append("&"); }

      // Only the value is escaped; the key is appended exactly as given.
      value = Uri.EscapeDataString(value);
      _stringBuilder.Append(key);
      _stringBuilder.Append("=");
      _stringBuilder.Append(value);
    }
    public void AddParam(string key, int value) { AddParam(key, value.ToString()); }
    /// <summary>
    /// Invariant culture keeps the decimal point, so 1.5 is sent as 1.5 in any locale.
    /// </summary>
    public void AddParam(string key, float value) { AddParam(key, value.ToString(CultureInfo.InvariantCulture)); }
    public void AddParam(string key, bool value) { AddParam(key, value.ToString()); }
    public void AddSecret(string value)
    {
      if (_isFirstParam) { _stringBuilder.Append("?"); _isFirstParam = false; }
      else { _stringBuilder.Append("&"); }

      // Appends a parameter named a whose value is the lowercase hex SHA-1 of Secret followed by
      // value.
      string secret = GetSHA1Hash(Secret + value);

      _stringBuilder.Append("a=");
      _stringBuilder.Append(secret);
    }
    public void AddSecret(int value) { AddSecret(value.ToString()); }
    public void AddSecret(float value) { AddSecret(value.ToString(CultureInfo.InvariantCulture)); }

    public IAsyncResult SendRequest()
    {
      string url = _stringBuilder.ToString();

      _webRequest = WebRequest.Create(url) as HttpWebRequest;
      _webRequest.Method = "GET";
      disableHTTPCaching();

      return _webRequest.BeginGetResponse(sendRequestCallback, _webRequest);
    }
    public IAsyncResult SendRequest(AsyncCallback callback)
    {
      string url = _stringBuilder.ToString();

      _webRequest = WebRequest.Create(url) as HttpWebRequest;
      _webRequest.Method = "GET";
      disableHTTPCaching();

      // A null callback falls back to the internal response callback.
      if (callback != null) { return _webRequest.BeginGetResponse(callback, _webRequest); }
      else { return _webRequest.BeginGetResponse(sendRequestCallback, _webRequest); }
    }
    /// 
    /// NOTE: Only one post request can be sent at a time.
    ///       This is because of the way this class handles post requests
    ///       as compared to normal GET requests.
    /// 
    public void SendPostRequest(AsyncCallback callback)
    {
      // The part before '?' becomes the request URL and the rest becomes the POST body, so at
      // least one parameter must have been added or values[1] does not exist.
      string[] values = _stringBuilder.ToString().Split('?');
      _postData = values[1];
      _postCallback = callback;

      _webRequest = WebRequest.Create(values[0]) as HttpWebRequest;
      _webRequest.ContentType = "application/x-www-form-urlencoded";
      _webRequest.Method = "POST";
      disableHTTPCaching();

      _webRequest.BeginGetRequestStream(getRequestStreamCallback, _webRequest);
    }

    private void disableHTTPCaching()
    {

    }
    private void getRequestStreamCallback(IAsyncResult result)
    {
      try
      {
        HttpWebRequest webRequest = result.AsyncState as HttpWebRequest;

        _stream = webRequest.EndGetRequestStream(result);
        byte[] postBytes = Encoding.UTF8.GetBytes(_postData);

        _stream.Write(postBytes, 0, postBytes.Length);
        _stream.Flush();
        _stream.Close();

        // The response is requested only after the body stream has been closed.
        if (_postCallback == null) { webRequest.BeginGetResponse(sendRequestCallback, webRequest); } 
        else { webRequest.BeginGetResponse(_postCallback, webRequest); }
      }
      catch (Exception) { }
    }
    private void sendRequestCallback(IAsyncResult result)
    {
    }

    #region STATIC HELPER METHODS

    public static string GetSHA1Hash(string str)
    {
      byte[] ascii = StringToAscii(str);

      System.Security.Cryptography.SHA1 sha1 = new System.Security.Cryptography.SHA1Managed();
      byte[] hashData = sha1.ComputeHash(ascii);

      // The hex digits from BitConverter are joined without dashes and lower-cased, which gives 40
      // characters.
      return BitConverter.ToString(hashData).Replace("-", string.Empty).ToLower();
    }
    public static byte[] StringToAscii(string s)
    {
      byte[] retval = new byte[s.Length];

      for (int ix = 0; ix < s.Length; ++ix)
      {
        char ch = s[ix];
        // Characters above 0x7F become '?', so 'é' and '?' produce the same hash.
        if (ch <= 0x7f) { retval[ix] = (byte)ch; }
        else { retval[ix] = (byte)'?'; }
      }
      return retval;
    }

    #endregion
  }
}
