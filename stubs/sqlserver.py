"""Stand-in for SQL Server holding the DRARIRA database; SQL Server can't run here.

A small TDS 7.4 server on localhost that System.Data.SqlClient logs in to without encryption. Each SQL
batch or sp_executesql call runs on SQLite, where every CREATE SCHEMA of the loaded scripts is an
attached database (so [Execution].[X] resolves as written), and its rows come back with every column
nvarchar. Usage: python3 sqlserver.py PORT SCRIPT.sql...
"""
import re
import socketserver
import sqlite3
import struct
import sys
import threading

COLLATION = bytes.fromhex("0904d00034")  # Latin1_General_CI_AS
PRELOGIN = struct.pack(">BHHBHHB", 0, 11, 6, 1, 17, 1, 0xFF) + bytes([15, 0, 7, 0xD0, 0, 0]) + b"\x02"  # VERSION; ENCRYPTION not supported


def token(kind, body):
    return bytes([kind]) + struct.pack("<H", len(body)) + body


def done(status=0, command=0, rows=0):
    return struct.pack("<BHHQ", 0xFD, status, command, rows)


def text(value):
    return bytes([len(value)]) + value.encode("utf-16-le")


def column(value):
    if value is None:
        return b"\xFF\xFF"
    data = str(value).encode("utf-16-le")
    return struct.pack("<H", len(data)) + data


LOGIN = (token(0xE3, b"\x07\x05" + COLLATION + b"\x00")  # ENVCHANGE: the SQL collation
         + token(0xAD, b"\x01" + bytes.fromhex("74000004") + text("DRARIRA stand-in") + bytes([15, 0, 7, 0xD0]))  # LOGINACK
         + done())


def load(*scripts):
    """An in-memory SQLite database holding the scripts' schemas, tables and rows."""
    db = sqlite3.connect(":memory:", check_same_thread=False)
    for path in scripts:
        with open(path) as f:
            sql = re.sub(r"(?im)^\s*GO\s*$", "", f.read())
        db.executescript(re.sub(r"(?i)CREATE\s+SCHEMA\s+\[?(\w+)\]?", r"ATTACH ':memory:' AS \1", sql))
    return db


def sp_executesql(data, pos):
    """The statement and the named parameters of an RPC call (all NVARCHAR), read from pos."""
    pos += 6  # 0xFFFF, ProcID 10 (sp_executesql), option flags
    values = []
    while pos < len(data):
        name = data[pos + 1:pos + 1 + 2 * data[pos]].decode("utf-16-le")
        pos += 1 + 2 * data[pos] + 1 + 1 + 2 + len(COLLATION)  # name, status flags, type NVARCHAR, max length, collation
        length = struct.unpack_from("<H", data, pos)[0]
        value, pos = (None, pos + 2) if length == 0xFFFF else (data[pos + 2:pos + 2 + length], pos + 2 + length)
        values.append((name.lstrip("@"), value if value is None else value.decode("utf-16-le")))
    return values[0][1], dict(values[2:])


def results(cursor):
    rows = cursor.fetchall()
    names = [description[0] for description in cursor.description]
    reply = b"\x81" + struct.pack("<H", len(names))  # COLMETADATA
    for name in names:
        reply += struct.pack("<IHBH", 0, 1, 0xE7, 8000) + COLLATION + text(name)
    for row in rows:
        reply += b"\xD1" + b"".join(column(value) for value in row)  # ROW
    return reply + done(0x10, 0xC1, len(rows))


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = daemon_threads = True


class Session(socketserver.StreamRequestHandler):
    def read(self):
        kind, data = None, b""
        while True:
            header = self.rfile.read(8)
            if len(header) < 8:
                return None, None
            kind, status, length = struct.unpack(">BBH", header[:4])
            data += self.rfile.read(length - 8)
            if status & 1:  # end of message; the connection reset flag 0x08 is ignored
                return kind, data

    def handle(self):
        while True:
            kind, data = self.read()
            if kind is None:
                return
            if kind == 0x12:
                reply = PRELOGIN
            elif kind == 0x10:
                reply = LOGIN
            elif kind in (0x01, 0x03):  # SQL batch, RPC; both after ALL_HEADERS
                headers = struct.unpack_from("<I", data)[0]
                sql, params = (data[headers:].decode("utf-16-le"), {}) if kind == 0x01 else sp_executesql(data, headers)
                with self.server.lock:
                    reply = results(self.server.db.execute(sql, params))
            else:
                reply = done()
            for start in range(0, len(reply), 4088):
                chunk = reply[start:start + 4088]
                last = start + 4088 >= len(reply)
                self.wfile.write(struct.pack(">BBHHBB", 0x04, last, len(chunk) + 8, 0, 1, 0) + chunk)


if __name__ == "__main__":
    server = Server(("localhost", int(sys.argv[1])), Session)
    server.db, server.lock = load(*sys.argv[2:]), threading.Lock()
    server.serve_forever()
