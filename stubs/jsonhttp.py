"""The JSON answer of the HTTP stand-ins in this folder (channel, LUIS, DRARIRA API)."""
import json


def send_json(handler, value):
    """Answers handler's request with 200 and value as JSON."""
    body = json.dumps(value).encode()
    handler.send_response(200)
    handler.send_header("Content-Type", "application/json")
    handler.send_header("Content-Length", str(len(body)))
    handler.end_headers()
    handler.wfile.write(body)
