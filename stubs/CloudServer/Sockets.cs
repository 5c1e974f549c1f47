// Stand-in for the vendor's cloud (see Program.cs): its websockets and the stored log uploads.
//  - push channel  /websocket/message?securityKey=..  (the address the server config's accessServer gives):
//    binary frames [component, 0, utf-8 text]; a device hears of its changed config (component 3, the
//    persistent notification list) and gets what the administrator's console sends (/console/push/{userId});
//    what the device sends (register, ACK) is logged. An unknown security key is closed with 4003.
//  - boards  /whiteboard?board=ID&uid=..  and  /annotation?board=ID&uid=..: text frames of the whiteboard
//    protocol ({"type":N,...}); the page the opener starts and the clearing go to every client of the board;
//    a client joining late asks for the page and the lines so far, and from then on hears each line drawn
//    (stamped with the drawer's uid and line number); a "line received" notice goes to the others.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace CloudServer
{
    internal class Peer
    {
        public WebSocket Socket;
        public Account Account;
        public string Uid;
        public int LineSeq;
        public bool LineOpen;
        public bool HasLines;
        public readonly Channel<(byte[] Data, WebSocketMessageType Type)> Outbox = Channel.CreateUnbounded<(byte[], WebSocketMessageType)>();

        public void Send(byte[] data, WebSocketMessageType type)
        {
            Outbox.Writer.TryWrite((data, type));
        }

        public void Send(JsonNode node)
        {
            Send(Encoding.UTF8.GetBytes(node.ToJsonString()), WebSocketMessageType.Text);
        }
    }

    internal class Board
    {
        public readonly List<Peer> Peers = new List<Peer>();
        public JsonObject Page;
        public readonly List<JsonObject> Lines = new List<JsonObject>();
    }

    internal partial class Program
    {
        private static readonly List<Peer> sPushPeers = new List<Peer>();
        private static readonly Dictionary<string, Board> sBoards = new Dictionary<string, Board>();

        private static async Task ServeWebSocket(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            var q = ctx.Request.QueryString;
            Peer peer = new Peer { Uid = q["uid"] ?? "" };
            Board board = null;
            lock (sLock)
            {
                if (path == "/websocket/message")
                {
                    sSessions.TryGetValue(q["securityKey"] ?? "", out peer.Account);
                }
                else if (path == "/whiteboard" || path == "/annotation")
                {
                    string key = path + "/" + (q["board"] ?? "");
                    if (!sBoards.TryGetValue(key, out board))
                    {
                        board = new Board();
                        sBoards[key] = board;
                    }
                }
                else
                {
                    ctx.Response.StatusCode = 404;
                    ctx.Response.Close();
                    return;
                }
                // listed before the handshake ends: the client counts as connected once it has the answer, and
                // what is sent to it from then on waits in its outbox until the socket is there
                if (board != null)
                {
                    board.Peers.Add(peer);
                }
                else if (peer.Account != null)
                {
                    sPushPeers.Add(peer);
                }
            }
            HttpListenerWebSocketContext wsContext;
            try
            {
                wsContext = await ctx.AcceptWebSocketAsync(null);
            }
            catch (Exception)
            {
                lock (sLock)
                {
                    board?.Peers.Remove(peer);
                    sPushPeers.Remove(peer);
                }
                return;
            }
            peer.Socket = wsContext.WebSocket;
            Console.WriteLine("websocket " + path + " opened" + (peer.Account != null ? " for " + peer.Account.Name : "") + (peer.Uid.Length > 0 ? " uid " + peer.Uid : ""));
            if (board == null && peer.Account == null)
            {
                await peer.Socket.CloseAsync((WebSocketCloseStatus)4003, "invalid security key", CancellationToken.None);
                return;
            }
            Task sender = SendLoop(peer);
            try
            {
                while (peer.Socket.State == WebSocketState.Open)
                {
                    (byte[] data, WebSocketMessageType type) = await Receive(peer.Socket);
                    if (type == WebSocketMessageType.Close)
                    {
                        break;
                    }
                    if (board != null)
                    {
                        OnBoardMessage(board, peer, Encoding.UTF8.GetString(data));
                    }
                    else if (data.Length >= 2)
                    {
                        Console.WriteLine("push from " + peer.Account.Name + ", component " + data[0] + ": " + Encoding.UTF8.GetString(data, 2, data.Length - 2));
                    }
                }
            }
            catch (Exception)
            {
                // the client went away
            }
            lock (sLock)
            {
                board?.Peers.Remove(peer);
                sPushPeers.Remove(peer);
            }
            peer.Outbox.Writer.TryComplete();
            await sender;
            try
            {
                await peer.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "bye", CancellationToken.None);
            }
            catch (Exception)
            {
            }
            Console.WriteLine("websocket " + path + " closed");
        }

        private static async Task<(byte[], WebSocketMessageType)> Receive(WebSocket socket)
        {
            var message = new MemoryStream();
            var buffer = new byte[8192];
            WebSocketReceiveResult result;
            do
            {
                result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                message.Write(buffer, 0, result.Count);
            }
            while (!result.EndOfMessage);
            return (message.ToArray(), result.MessageType);
        }

        // one writer per socket, in the order the messages were queued
        private static async Task SendLoop(Peer peer)
        {
            try
            {
                await foreach (var (data, type) in peer.Outbox.Reader.ReadAllAsync())
                {
                    await peer.Socket.SendAsync(new ArraySegment<byte>(data), type, true, CancellationToken.None);
                }
            }
            catch (Exception)
            {
                // the client went away
            }
        }

        // sends a push message (component, no extension, text) to the push channels of the accounts chosen
        private static int Push(Func<Account, bool> toWhom, int component, byte[] content)
        {
            byte[] frame = new byte[content.Length + 2];
            frame[0] = (byte)component;
            frame[1] = 0;
            Array.Copy(content, 0, frame, 2, content.Length);
            lock (sLock)
            {
                List<Peer> peers = sPushPeers.Where(p => toWhom(p.Account)).ToList();
                foreach (Peer peer in peers)
                {
                    peer.Send(frame, WebSocketMessageType.Binary);
                }
                return peers.Count;
            }
        }

        // a persistent notification (component 3): the event list the client reads, the content as a json string
        private static void PushNotification(Func<Account, bool> toWhom, string type, JsonObject content)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var list = new JsonObject
            {
                ["count"] = 1,
                ["events"] = new JsonArray(new JsonObject { ["type"] = type, ["content"] = content.ToJsonString(), ["timestamp"] = now }),
                ["timestamp"] = now
            };
            Push(toWhom, 3, Encoding.UTF8.GetBytes(list.ToJsonString()));
        }

        private static void OnBoardMessage(Board board, Peer from, string text)
        {
            JsonObject msg;
            try
            {
                msg = JsonNode.Parse(text) as JsonObject;
            }
            catch (Exception)
            {
                msg = null;
            }
            int? type = null;
            try
            {
                type = (int?)msg?["type"];
            }
            catch (Exception)
            {
            }
            if (type == null)
            {
                Console.WriteLine("board: dropped " + text);
                return;
            }
            lock (sLock)
            {
                switch (type)
                {
                    case 0: // START_STOP: the opener starts (a page url) or stops the page; everyone hears it
                        board.Page = msg["url"] != null ? (JsonObject)msg.DeepClone() : null;
                        if (board.Page == null)
                        {
                            board.Lines.Clear();
                        }
                        foreach (Peer peer in board.Peers)
                        {
                            peer.Send(msg);
                        }
                        break;
                    case 6: // GET_PAGES -> PAGE_LIST
                        var pages = new JsonArray();
                        if (board.Page != null)
                        {
                            pages.Add(new JsonObject { ["url"] = board.Page["url"]?.DeepClone(), ["media"] = board.Page["media"]?.DeepClone(), ["prop"] = board.Page["prop"]?.DeepClone() });
                        }
                        from.Send(new JsonObject { ["type"] = 7, ["p"] = pages, ["c"] = 0 });
                        break;
                    case 3: // GET_EXISTING_LINES: the lines drawn so far; from then on it hears each line as it is drawn
                        from.HasLines = true;
                        foreach (JsonObject line in board.Lines)
                        {
                            from.Send(line);
                        }
                        break;
                    case 1: // DRAW_LINE: stamped with the drawer and its line number, to everyone (the drawer too) who has the lines so far
                        if (!from.LineOpen)
                        {
                            from.LineSeq++;
                            from.LineOpen = true;
                        }
                        var points = msg["p"] as JsonArray ?? new JsonArray();
                        var lastWidth = points.Count > 0 ? points[points.Count - 1]?["w"] : null;
                        if (lastWidth != null && (int)lastWidth == 0)
                        {
                            from.LineOpen = false;
                        }
                        var relayed = new JsonObject { ["type"] = 1, ["id"] = from.Uid, ["seq"] = from.LineSeq, ["c"] = 0, ["p"] = points.DeepClone() };
                        if (msg["cid"] != null)
                        {
                            relayed["cid"] = msg["cid"].DeepClone();
                        }
                        board.Lines.Add(relayed);
                        foreach (Peer peer in board.Peers.Where(p => p.HasLines))
                        {
                            peer.Send(relayed);
                        }
                        break;
                    case 2: // CLEAR_ALL_LINES
                        board.Lines.Clear();
                        foreach (Peer peer in board.Peers)
                        {
                            peer.Send(new JsonObject { ["type"] = 2 });
                        }
                        break;
                    case 12: // NOTIFY_RECVED: the others hear that this client got the line
                        foreach (Peer peer in board.Peers.Where(p => p != from))
                        {
                            peer.Send(msg);
                        }
                        break;
                    default:
                        Console.WriteLine("board: ignored " + text);
                        break;
                }
            }
        }

        // an uploaded log: the file of a multipart form (the standard log) or the raw body (debug upload, named by its comments)
        private static JsonObject StoreLog(byte[] raw, string contentType, System.Collections.Specialized.NameValueCollection q)
        {
            var log = new JsonObject { ["name"] = q["comments"] ?? "log", ["size"] = raw.Length };
            Match boundary = Regex.Match(contentType ?? "", "boundary=(.+)$");
            if (!boundary.Success)
            {
                return log;
            }
            // latin-1 keeps one char per byte, so the indexes and lengths are the bytes'
            string body = Encoding.Latin1.GetString(raw);
            foreach (string part in body.Split("--" + boundary.Groups[1].Value.Trim('"')))
            {
                int headerEnd = part.IndexOf("\r\n\r\n");
                if (headerEnd < 0)
                {
                    continue;
                }
                string header = part.Substring(0, headerEnd);
                string data = part.Substring(headerEnd + 4);
                if (data.EndsWith("\r\n"))
                {
                    data = data.Substring(0, data.Length - 2);
                }
                Match name = Regex.Match(header, "name=\"([^\"]*)\"");
                Match file = Regex.Match(header, "filename=\"([^\"]*)\"");
                if (file.Success)
                {
                    log["name"] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(file.Groups[1].Value));
                    log["size"] = data.Length;
                }
                else if (name.Success)
                {
                    log[name.Groups[1].Value] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(data));
                }
            }
            return log;
        }
    }
}
