/*
 * Checks the signature GsGameNet puts on its requests by catching one real request on a local HTTP
 * listener. A background task accepts one request, answers it and returns the raw form body;
 * meanwhile the game is pointed at the listener and sends a version request, and the test then
 * recomputes the MD5 from the other form fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class RequestSigningTests
{
    // The request signing of GsGameNet: MD5 of the form values in sorted key order with the API key
    // appended, as 32 lowercase hex digits, read off the request the game really sends.
    [Fact]
    public void RequestIsSignedOverSortedValuesAndApiKey()
    {
        // Binding to port 0 gets a free port from the system, which is read and released so the
        // HttpListener can take it.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        // GetContext blocks until a request arrives, so it runs on its own task while the game
        // sends.
        Task<string> body = Task.Run(() =>
        {
            HttpListenerContext ctx = listener.GetContext();
            string text = new System.IO.StreamReader(ctx.Request.InputStream).ReadToEnd();
            byte[] reply = Encoding.UTF8.GetBytes("{\"errorno\":1,\"msg\":\"x\"}");
            ctx.Response.OutputStream.Write(reply, 0, reply.Length);
            ctx.Response.Close();
            return text;
        });
        using (GameSession game = new GameSession())
        {
            Singleton<GsGameData>.Instance.postUrl = "http://127.0.0.1:" + port + "/";
            Hashtable table = new Hashtable();
            table.Add("gamekey", "gw");
            Singleton<GsGameNet>.Instance.GetConfigDataVersion("getversion", table);
            game.WaitFor(() => body.IsCompleted, 10, "the request");
        }
        listener.Stop();
        Dictionary<string, string> form = body.Result.Split('&')
            .Select(kv => kv.Split('='))
            .ToDictionary(kv => WebUtility.UrlDecode(kv[0]), kv => WebUtility.UrlDecode(kv[1]));
        string sign = form["sign"];
        // The signature is taken out first so that only the signed fields remain.
        form.Remove("sign");
        Assert.Equal(new[] { "gamekey", "time", "ukey" }, form.Keys.OrderBy(k => k, StringComparer.Ordinal));
        // With the keys gamekey, time and ukey, the signed text is "gw", then the time value, then
        // the ukey value, then the key string.
        string signed = string.Concat(form.Keys.OrderBy(k => k, StringComparer.Ordinal).Select(k => form[k])) + "YOUR_API_KEY";
        // Each of MD5's 16 bytes becomes two lowercase hex digits, giving the 32 characters
        // checked below.
        string expected = string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(signed)).Select(b => b.ToString("x2")));
        Assert.Matches("^[0-9a-f]{32}$", sign);
        Assert.Equal(expected, sign);
    }
}
