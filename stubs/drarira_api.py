"""Stand-in for the DRARIRA API, another system's service that can't be had here.

Answers GET /api/DrariraChatBot/{id} with the planning status of delivery unit {id}, as a JSON string,
read from the same scripts as the SQL Server stand-in; 404 for an unknown id.
Usage: python3 drarira_api.py PORT SCRIPT.sql...
"""
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import unquote

from jsonhttp import send_json
from sqlserver import load


class DrariraApi(BaseHTTPRequestHandler):
    def do_GET(self):
        prefix, _, id = self.path.rpartition("/")
        row = DB.execute("select state from [Execution].[DeliveryUnitStatus] where DeliveryUnitId = ?", (unquote(id),)).fetchone()
        if prefix.lower() != "/api/drarirachatbot" or row is None:
            return self.send_error(404)
        send_json(self, row[0])


if __name__ == "__main__":
    DB = load(*sys.argv[2:])
    ThreadingHTTPServer(("localhost", int(sys.argv[1])), DrariraApi).serve_forever()
