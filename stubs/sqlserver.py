#!/usr/bin/env python3
"""Stand-in for SQL Server: a small TDS listener on 127.0.0.1 that hands the SQL on to SQLite.

Usage: sqlserver.py PORT DATABASE.sqlite SCRIPT.sql [SCRIPT.sql ...]
The scripts' batches (split at GO) run when the database file is new; CREATE PROCEDURE is kept and
runs for an RPC to its name, where EXEC (@p) runs the text of @p. It serves prelogin (no
encryption), login, SQL batches and RPC (sp_executesql and the kept procedures).
"""
import os, re, socketserver, sqlite3, struct, sys

COLLATION = bytes.fromhex("0904d00034")
PROCEDURES = {}


def packets(kind, payload):
    out, size = b"", 4096 - 8
    for i in range(0, max(len(payload), 1), size):
        last = i + size >= len(payload)
        chunk = payload[i:i + size]
        out += struct.pack(">BBHHBB", kind, 1 if last else 0, len(chunk) + 8, 0, 1, 0) + chunk
    return out


def b_varchar(text):
    return bytes([len(text)]) + text.encode("utf-16-le")


def us_varchar(text):
    return struct.pack("<H", len(text)) + text.encode("utf-16-le")


def done(token, status, count=0):
    return struct.pack("<BHHQ", token, status, 0xC1, count)


def error(message):
    body = struct.pack("<iBB", 50000, 1, 16) + us_varchar(message) + b_varchar("sqlserver.py") + b_varchar("") + struct.pack("<i", 1)
    return b"\xAA" + struct.pack("<H", len(body)) + body


def column_type(values):
    if values and all(isinstance(v, int) for v in values):
        return 4 if all(-2**31 <= v < 2**31 for v in values) else 8
    if values and all(isinstance(v, (int, float)) for v in values):
        return "float"
    return "text"


def results(cursor, rows):
    """COLMETADATA and ROW tokens for a result set."""
    types = [column_type([r[i] for r in rows if r[i] is not None]) for i in range(len(cursor.description))]
    out = b"\x81" + struct.pack("<H", len(types))
    for kind, col in zip(types, cursor.description):
        info = b"\x6D\x08" if kind == "float" else b"\xE7\x40\x1F" + COLLATION if kind == "text" else bytes([0x26, kind])
        out += struct.pack("<IH", 0, 1) + info + b_varchar(col[0])
    for row in rows:
        out += b"\xD1"
        for kind, value in zip(types, row):
            if kind == "text":
                data = None if value is None else str(value).encode("utf-16-le")
                out += b"\xFF\xFF" if data is None else struct.pack("<H", len(data)) + data
            elif value is None:
                out += b"\x00"
            else:
                out += bytes([8]) + struct.pack("<d", value) if kind == "float" else bytes([kind]) + value.to_bytes(kind, "little", signed=True)
    return out


def read_value(data, pos):
    """One RPC parameter value by its TYPE_INFO; returns (value, next position)."""
    kind = data[pos]
    if kind == 0x26:
        length = data[pos + 2]
        return (int.from_bytes(data[pos + 3:pos + 3 + length], "little", signed=True) if length else None), pos + 3 + length
    if kind == 0xE7:
        pos += 8
        if data[pos - 7:pos - 5] != b"\xFF\xFF":
            length = struct.unpack_from("<H", data, pos)[0]
            if length == 0xFFFF:
                return None, pos + 2
            return data[pos + 2:pos + 2 + length].decode("utf-16-le"), pos + 2 + length
        if data[pos:pos + 8] == b"\xFF" * 8:
            return None, pos + 8
        pos, text = pos + 8, b""
        while True:
            length = struct.unpack_from("<I", data, pos)[0]
            text, pos = text + data[pos + 4:pos + 4 + length], pos + 4 + length
            if not length:
                return text.decode("utf-16-le"), pos
    if kind == 0x63:
        length = struct.unpack_from("<I", data, pos + 10)[0]
        return data[pos + 14:pos + 14 + length].decode("utf-16-le"), pos + 14 + length
    raise ValueError("parameter type %02X is not served" % kind)


def rpc(data):
    """Procedure name (or None for sp_executesql) and its parameters from an RPC request."""
    pos = struct.unpack_from("<I", data)[0]
    length = struct.unpack_from("<H", data, pos)[0]
    if length == 0xFFFF:
        name, pos = None, pos + 4
    else:
        name, pos = data[pos + 2:pos + 2 + 2 * length].decode("utf-16-le"), pos + 2 + 2 * length
    pos += 2
    params = []
    while pos < len(data):
        length = data[pos]
        key = data[pos + 1:pos + 1 + 2 * length].decode("utf-16-le").lstrip("@")
        value, pos = read_value(data, pos + 2 + 2 * length)
        params.append((key, value))
    return name, params


class Connection(socketserver.BaseRequestHandler):
    def receive(self):
        kind, data, status = None, b"", 0
        while not status & 1:
            header = self.read(8)
            kind, status, length = struct.unpack(">BBH", header[:4])
            data += self.read(length - 8)
        return kind, data

    def read(self, count):
        data = b""
        while len(data) < count:
            chunk = self.request.recv(count - len(data))
            if not chunk:
                raise EOFError
            data += chunk
        return data

    def run(self, sql, params, token):
        """Runs one statement; its result set (if any) and a done token, or an error token."""
        try:
            cursor = self.db.execute(sql, params)
            rows = cursor.fetchall()
        except sqlite3.Error as e:
            return error(str(e)), True
        out = results(cursor, rows) if cursor.description else b""
        return out + done(token, 0x10, len(rows) if cursor.description else max(cursor.rowcount, 0)), False

    def handle(self):
        self.db = sqlite3.connect(self.server.database, isolation_level=None)
        try:
            while True:
                kind, data = self.receive()
                if kind == 0x12:
                    reply = bytes.fromhex("00000b0006 01001100 01 ff") + bytes([16, 0, 0, 0, 0, 0]) + b"\x02"
                elif kind == 0x10:
                    ack = b"\x01\x74\x00\x00\x04" + b_varchar("sqlserver.py") + bytes([16, 0, 0, 0])
                    env = b"\x07\x05" + COLLATION + b"\x00"
                    reply = b"\xE3" + struct.pack("<H", len(env)) + env + b"\xAD" + struct.pack("<H", len(ack)) + ack + done(0xFD, 0)
                elif kind == 0x01:
                    reply, failed = self.run(data[struct.unpack_from("<I", data)[0]:].decode("utf-16-le"), {}, 0xFD)
                    if failed:
                        reply += done(0xFD, 2)
                elif kind == 0x03:
                    name, params = rpc(data)
                    values = dict(params)
                    if name is None:
                        sql = params[0][1]
                    else:
                        sql = PROCEDURES[name.lower()]
                        exec_text = re.fullmatch(r"EXEC\s*\(\s*@(\w+)\s*\)", sql, re.I)
                        if exec_text:
                            sql = values[exec_text.group(1)]
                    reply, failed = self.run(sql, values, 0xFF)
                    reply += done(0xFE, 2 if failed else 0)
                else:
                    reply = done(0xFD, 0x20)
                self.request.sendall(packets(4, reply))
        except (EOFError, ConnectionError):
            pass
        finally:
            self.db.close()


def main(port, database, *scripts):
    new = not os.path.exists(database)
    db = sqlite3.connect(database, isolation_level=None)
    for script in scripts:
        with open(script, encoding="utf-8") as f:
            for batch in re.split(r"^\s*GO\s*$", f.read(), flags=re.M | re.I):
                proc = re.match(r"\s*CREATE\s+PROC(?:EDURE)?\s+(\w+).*?\bAS\b\s*(.*?)\s*$", batch, re.S | re.I)
                if proc:
                    PROCEDURES[proc.group(1).lower()] = proc.group(2)
                elif new and batch.strip():
                    db.executescript(batch)
    db.close()
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    server = socketserver.ThreadingTCPServer(("127.0.0.1", int(port)), Connection)
    server.database = database
    server.daemon_threads = True
    print("listening on 127.0.0.1,%s" % port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main(*sys.argv[1:])
