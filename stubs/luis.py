"""Stand-in for LUIS, the cloud language-understanding service, which can't be had here.

Answers the LUIS v2 REST query, GET /luis/v2.0/apps/{appId}?subscription-key=...&q=..., from a small
model file: the top-scoring intent is the one whose keywords the query hits most (None when none hits),
and each match of an entity type's pattern is an entity. Another app id gets 404.
Usage: python3 luis.py PORT MODEL.json
"""
import json
import re
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

from jsonhttp import send_json


def understand(model, query):
    words = re.findall(r"\w+", query.lower())
    hits = {intent: sum(word in keywords for word in words) for intent, keywords in model["intents"].items()}
    intents = [{"intent": intent, "score": round(n / len(words), 3)} for intent, n in sorted(hits.items(), key=lambda h: -h[1]) if n]
    intents.append({"intent": "None", "score": 0.0 if intents else 1.0})
    entities = [{"entity": m.group(), "type": kind, "startIndex": m.start(), "endIndex": m.end() - 1, "score": 1.0}
                for kind, pattern in model["entities"].items() for m in re.finditer(pattern, query, re.I)]
    return {"query": query, "topScoringIntent": intents[0], "intents": intents, "entities": entities}


class Luis(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        if url.path != "/luis/v2.0/apps/" + MODEL["appId"]:
            return self.send_error(404)
        send_json(self, understand(MODEL, parse_qs(url.query).get("q", [""])[0]))


if __name__ == "__main__":
    with open(sys.argv[2]) as f:
        MODEL = json.load(f)
    ThreadingHTTPServer(("localhost", int(sys.argv[1])), Luis).serve_forever()
