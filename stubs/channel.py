"""Stand-in for the Bot Connector channel (or the Bot Framework Emulator), which can't be had here.

Serves a serviceUrl on a free localhost port, sends a bot a conversationUpdate (the user and the bot
join) and then each message as a message activity from the user, and prints every activity the bot
posts back. Usage: python3 channel.py BOT_URL [--user NAME] MESSAGE...
e.g. python3 stubs/channel.py http://localhost:3978/api/messages "hello" "bye"
"""
import argparse
import itertools
import json
import threading
import urllib.request
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

from jsonhttp import send_json


class Channel:
    """One conversation of a user with the bot at url; the bot's replies arrive at this channel's serviceUrl."""

    def __init__(self, url, user="User"):
        self.url, self.ids, self.replies = url, itertools.count(1), []
        self.user, self.bot = {"id": "user1", "name": user}, {"id": "bot1", "name": "Bot"}
        self.conversation = {"id": uuid.uuid4().hex}
        replies = self.replies

        class Service(BaseHTTPRequestHandler):
            def do_POST(self):  # /v3/conversations/{id}/activities/{replyToId}
                replies.append(json.loads(self.rfile.read(int(self.headers["Content-Length"]))))
                send_json(self, {"id": uuid.uuid4().hex})

            def log_message(self, *args):
                pass

        server = ThreadingHTTPServer(("localhost", 0), Service)
        threading.Thread(target=server.serve_forever, daemon=True).start()
        self.service_url = f"http://localhost:{server.server_port}"

    def send(self, type="message", **fields):
        """Posts an activity from the user; returns the bot's HTTP status and the activities it posted back meanwhile."""
        activity = {"type": type, "id": f"activity{next(self.ids)}", "channelId": "emulator", "serviceUrl": self.service_url,
                    "from": self.user, "recipient": self.bot, "conversation": self.conversation, **fields}
        first = len(self.replies)
        request = urllib.request.Request(self.url, json.dumps(activity).encode(), {"Content-Type": "application/json"})
        with urllib.request.urlopen(request, timeout=120) as response:
            return response.status, self.replies[first:]

    def join(self):
        return self.send("conversationUpdate", membersAdded=[self.user, self.bot])

    def say(self, text):
        return self.send(text=text)


def show(activity):
    if activity["type"] != "message":
        return f"[{activity['type']}]"
    lines = [activity.get("text", "")]
    for attachment in activity.get("attachments", []):
        content = attachment.get("content") or {}
        lines.append(f"  [{attachment['contentType']}] {attachment.get('contentUrl') or content.get('title')}")
    return "\n".join(lines)


if __name__ == "__main__":
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("url")
    parser.add_argument("--user", default="User")
    parser.add_argument("messages", nargs="*")
    args = parser.parse_intermixed_args()
    channel = Channel(args.url, args.user)
    for sent, (status, replies) in [("(joins)", channel.join())] + [(m, channel.say(m)) for m in args.messages]:
        print(f"> {sent}  [HTTP {status}]")
        for reply in replies:
            print("< " + show(reply).replace("\n", "\n  "))
