/*
 * An exception that carries a log level, an HTTP status code and a redirect URL in addition to its
 * message and optional inner exception. The status code defaults to NotFound and the URL defaults
 * to Config.SmartErrorRedirect. Any constructor that does not take one of these leaves its default
 * in place.
 */
using System;
using System.Net;
using ZenreNo.Settings;

namespace ZenreNo.Configuration
{
  public class SELTATIXRedirect : Exception
  {
    private InternalLogLevel _level;
    private HttpStatusCode _statusCode = HttpStatusCode.NotFound;
    /// <summary>
    /// This default is read from Config when the instance is created, so it reflects the setting at
    /// the moment of the throw.
    /// </summary>
    private string _redirectUrl = Config.SmartErrorRedirect;

    /// <summary>
    /// StatusCode is not set here, so it remains NotFound.
    /// </summary>
    public SELTATIXRedirect(string redirectUrl, InternalLogLevel level, string message)
      : base(message)
    {
      Level = level;
      RedirectUrl = redirectUrl;
    }

    /// <summary>
    /// No URL is taken here, so RedirectUrl remains Config.SmartErrorRedirect.
    /// </summary>
    public SELTATIXRedirect(InternalLogLevel level, HttpStatusCode statusCode, string message, Exception inner)
      : base(message, inner)
    {
      Level = level;
      StatusCode = statusCode;
    }

    public SELTATIXRedirect(string redirectUrl, InternalLogLevel level, string message, Exception inner)
      : base(message, inner)
    {
      Level = level;
      RedirectUrl = redirectUrl;
    }

    public SELTATIXRedirect(string redirectUrl, InternalLogLevel level, HttpStatusCode statusCode, string message, Exception inner)
      : base(message, inner)
    {
      Level = level;
      StatusCode = statusCode;
      RedirectUrl = redirectUrl;
    }

    public HttpStatusCode StatusCode
    {
      get { return _statusCode; }
      set { _statusCode = value; }
    }

    public InternalLogLevel Level
    {
      get { return _level; }
      set { _level = value; }
    }

    public String RedirectUrl
    {
      get { return _redirectUrl; }
      set { _redirectUrl = value; }
    }
  }
}
