#!/usr/bin/env python3
"""SQL Server stand-in: a small TDS server on 127.0.0.1 for 003's account/character block form.
It is not SQL Server. It speaks just enough TDS 7.4: PRELOGIN (answering that encryption is not
supported), LOGIN7 with a SQL login checked against the one user of its data file, SQL batches and
the sp_executesql RPC. It runs the form's two SELECTs by working them out over the tables it loads
from its data file: TOP, the LEFT JOIN, WHERE with (@p = '' OR col LIKE @q) terms (LIKE without
case), ORDER BY, and per column its value, CONVERT(VARBINARY(256), col) (the value's bytes in its
column's encoding) and SQL_VARIANT_PROPERTY(col, 'BaseType').

    python3 stubs/sqlserver/tds_server.py --port 1433 --data stubs/sqlserver/gamedb.json
"""
import argparse
import json
import re
import socket
import struct
import threading

# Packet types
SQL_BATCH, RPC, TABULAR, LOGIN7, PRELOGIN = 0x01, 0x03, 0x04, 0x10, 0x12
# SQL_Latin1_General_CP1_CI_AS (code page 1252): the server's collation.
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])
# The collation a varchar column is declared with, by the encoding its bytes are in.
COLLATIONS = {"cp1252": COLLATION, "gbk": bytes([0x04, 0x08, 0xD0, 0x00, 0x00])}  # Chinese_PRC_CI_AS (936)
NVARCHAR, BIGVARCHAR, BIGVARBINARY = 0xE7, 0xA7, 0xA5


def b_varchar(text):
    data = text.encode("utf-16-le")
    return bytes([len(text)]) + data


def us_varchar(text):
    return struct.pack("<H", len(text)) + text.encode("utf-16-le")


class Database:
    """The tables of the data file: each column has a type (varchar/nvarchar) and an encoding."""

    def __init__(self, path):
        with open(path, encoding="utf-8") as f:
            data = json.load(f)
        self.user, self.password, self.name = data["user"], data["password"], data["database"]
        self.tables = {name.lower(): table for name, table in data["tables"].items()}

    def column(self, table, col):
        for name, spec in self.tables[table.lower()]["columns"].items():
            if name.lower() == col.lower():
                return name, spec
        raise ValueError("Invalid column name '%s'." % col)


def like(value, pattern):
    if value is None or pattern is None:
        return False
    regex = "".join(".*" if c == "%" else "." if c == "_" else re.escape(c) for c in pattern)
    return re.fullmatch(regex, value, re.IGNORECASE | re.DOTALL) is not None


class Query:
    """SELECT [TOP n] <items> FROM t a [LEFT JOIN [t2] b ON b.X = a.Y] [WHERE ...] [ORDER BY ...]"""

    ITEM = re.compile(r"^(?:(?P<conv>CONVERT\s*\(\s*VARBINARY\s*\(\s*\d+\s*\)\s*,\s*(?P<c1>\w+\.\w+)\s*\))"
                      r"|(?P<prop>SQL_VARIANT_PROPERTY\s*\(\s*(?P<c2>\w+\.\w+)\s*,\s*'BaseType'\s*\))"
                      r"|(?P<c3>\w+\.\w+))(?:\s+AS\s+(?P<alias>\w+))?$", re.IGNORECASE)

    def __init__(self, sql):
        sql = " ".join(sql.split())
        m = re.match(r"SELECT (?:TOP (\d+) )?(.+?) FROM \[?(\w+)\]? (\w+)"
                     r"(?: LEFT JOIN \[?(\w+)\]? (\w+) ON (\w+\.\w+) = (\w+\.\w+))?"
                     r"(?: WHERE (.+?))?(?: ORDER BY (.+))?$", sql.strip().rstrip(";"), re.IGNORECASE)
        if not m:
            raise ValueError("Incorrect syntax: the stand-in runs only the account/character SELECTs.")
        top, items, self.table, self.alias, self.join, self.join_alias, on_a, on_b, where, order = m.groups()
        self.top = int(top) if top else None
        self.items = []
        for item in split_top_level(items):
            im = self.ITEM.match(item.strip())
            if not im:
                raise ValueError("Unsupported select item: " + item.strip())
            kind = "bytes" if im.group("conv") else "type" if im.group("prop") else "value"
            col = im.group("c1") or im.group("c2") or im.group("c3")
            self.items.append((kind, col, im.group("alias") or col.split(".")[1]))
        self.on = (on_a, on_b)
        self.where = []
        for term in re.split(r"\s+AND\s+", where or "", flags=re.IGNORECASE):
            if not term:
                continue
            tm = re.fullmatch(r"\(\s*(@\w+)\s*=\s*''\s+OR\s+(\w+\.\w+)\s+LIKE\s+(@\w+)\s*\)", term.strip(), re.IGNORECASE)
            if not tm:
                raise ValueError("Unsupported WHERE term: " + term)
            self.where.append(tm.groups())
        self.order = [c.strip() for c in order.split(",")] if order else []

    def run(self, db, params):
        base = db.tables[self.table.lower()]["rows"]
        rows = []
        for left in base:
            env = {self.alias.lower(): left}
            if not self.join:
                rows.append(env)
                continue
            matched = False
            for right in db.tables[self.join.lower()]["rows"]:
                pair = dict(env, **{self.join_alias.lower(): right})
                if self.value(db, pair, self.on[0]) is not None and self.value(db, pair, self.on[0]) == self.value(db, pair, self.on[1]):
                    rows.append(pair)
                    matched = True
            if not matched:
                rows.append(dict(env, **{self.join_alias.lower(): None}))
        for empty, col, pattern in self.where:
            p = params.get(empty.lower())
            rows = [r for r in rows if p == "" or like(self.value(db, r, col), params.get(pattern.lower()))]
        for col in reversed(self.order):
            # NULL sorts first; the collation ignores case.
            rows.sort(key=lambda r: (self.value(db, r, col) is not None, (self.value(db, r, col) or "").lower()))
        if self.top is not None:
            rows = rows[: self.top]
        columns = [self.describe(db, kind, col, name) for kind, col, name in self.items]
        return columns, [[self.cell(db, r, kind, col) for kind, col, _ in self.items] for r in rows]

    def source(self, db, col):
        alias, name = col.split(".")
        table = self.table if alias.lower() == self.alias.lower() else self.join
        return db.column(table, name)

    def value(self, db, env, col):
        row = env.get(col.split(".")[0].lower())
        if row is None:
            return None
        name, _ = self.source(db, col)
        return row.get(name)

    def describe(self, db, kind, col, name):
        _, spec = self.source(db, col)
        if kind == "bytes":
            return name, BIGVARBINARY, None
        if kind == "type" or spec["type"] == "nvarchar":
            return name, NVARCHAR, COLLATION
        return name, BIGVARCHAR, COLLATIONS[spec.get("encoding", "cp1252")]

    def cell(self, db, env, kind, col):
        value = self.value(db, env, col)
        if value is None:
            return None
        _, spec = self.source(db, col)
        stored = value.encode("utf-16-le") if spec["type"] == "nvarchar" else value.encode(spec.get("encoding", "cp1252"))
        if kind == "bytes":
            return stored[:256]
        if kind == "type":
            return spec["type"].encode("utf-16-le")
        return stored


def split_top_level(text):
    """Splits at the commas that are not inside parentheses."""
    parts, depth, current = [], 0, ""
    for c in text:
        depth += (c == "(") - (c == ")")
        if c == "," and depth == 0:
            parts.append(current)
            current = ""
        else:
            current += c
    return parts + [current]


def colmetadata(columns):
    out = bytearray([0x81]) + struct.pack("<H", len(columns))
    for name, kind, collation in columns:
        out += struct.pack("<IH", 0, 0x0001 | 0x0008)  # user type, flags: nullable, updateable unknown
        out += bytes([kind]) + struct.pack("<H", 8000) + (collation or b"")
        out += b_varchar(name)
    return bytes(out)


def row(values):
    out = bytearray([0xD1])
    for v in values:
        out += struct.pack("<H", 0xFFFF) if v is None else struct.pack("<H", len(v)) + v
    return bytes(out)


def done(token, status, count, cmd=0xC1):
    return bytes([token]) + struct.pack("<HHQ", status, cmd, count)


def error(number, message, state=1, cls=14):
    body = struct.pack("<iBB", number, state, cls) + us_varchar(message) + b_varchar("stand-in") + b_varchar("") + struct.pack("<i", 1)
    return bytes([0xAA]) + struct.pack("<H", len(body)) + body


def envchange(kind, new, old=""):
    body = bytes([kind]) + b_varchar(new) + b_varchar(old)
    return bytes([0xE3]) + struct.pack("<H", len(body)) + body


class Session(threading.Thread):
    def __init__(self, conn, db):
        super().__init__(daemon=True)
        self.conn, self.db = conn, db

    def read_message(self):
        data, kind = b"", None
        while True:
            header = self.recv(8)
            if header is None:
                return None, None
            kind, status, length = header[0], header[1], struct.unpack(">H", header[2:4])[0]
            data += self.recv(length - 8) or b""
            if status & 0x01:
                return kind, data

    def recv(self, n):
        buf = b""
        while len(buf) < n:
            chunk = self.conn.recv(n - len(buf))
            if not chunk:
                return None
            buf += chunk
        return buf

    def send(self, payload):
        size, packet_id = 4096 - 8, 1
        for i in range(0, max(len(payload), 1), size):
            part = payload[i:i + size]
            last = i + size >= len(payload)
            self.conn.sendall(struct.pack(">BBHHBB", TABULAR, 0x01 if last else 0x00, len(part) + 8, 0, packet_id, 0) + part)
            packet_id = (packet_id + 1) % 256

    def run(self):
        try:
            while True:
                kind, data = self.read_message()
                if kind is None:
                    return
                if kind == PRELOGIN:
                    self.send(self.prelogin())
                elif kind == LOGIN7:
                    if not self.login(data):
                        return
                elif kind == SQL_BATCH:
                    self.send(self.execute(strip_headers(data).decode("utf-16-le"), {}, rpc=False))
                elif kind == RPC:
                    sql, params = parse_rpc(strip_headers(data))
                    self.send(self.execute(sql, params, rpc=True))
        except (OSError, struct.error):
            pass
        finally:
            self.conn.close()

    def prelogin(self):
        options = [(0x00, bytes([15, 0, 0x07, 0xD0, 0, 0])), (0x01, bytes([0x02])), (0x02, b"\x00"), (0x03, b"\x00\x00\x00\x00"), (0x04, b"\x00")]
        offset, head, body = 5 * len(options) + 1, b"", b""
        for token, value in options:
            head += struct.pack(">BHH", token, offset + len(body), len(value))
            body += value
        return head + b"\xFF" + body

    def login(self, data):
        def field(at):
            off, count = struct.unpack("<HH", data[at:at + 4])
            return data[off:off + count * 2]
        user = field(40).decode("utf-16-le")
        password = bytes((((b ^ 0xA5) & 0x0F) << 4) | ((b ^ 0xA5) >> 4) for b in field(44)).decode("utf-16-le")
        database = field(68).decode("utf-16-le") or self.db.name
        if user != self.db.user or password != self.db.password:
            self.send(error(18456, "Login failed for user '%s'." % user, cls=14) + done(0xFD, 0x0002, 0, 0))
            return False
        if database.lower() != self.db.name.lower():
            self.send(error(4060, "Cannot open database \"%s\" requested by the login. The login failed." % database, cls=11) + done(0xFD, 0x0002, 0, 0))
            return False
        prog = b_varchar("TDS stand-in")
        ack = struct.pack("<B", 1) + struct.pack(">I", 0x74000004) + prog + bytes([15, 0, 0x07, 0xD0])
        collation = bytes([7, 5]) + COLLATION + b"\x00"
        self.send(envchange(1, self.db.name, "master") + bytes([0xE3]) + struct.pack("<H", len(collation)) + collation
                  + envchange(4, "4096", "4096") + bytes([0xAD]) + struct.pack("<H", len(ack)) + ack + done(0xFD, 0, 0, 0))
        return True

    def execute(self, sql, params, rpc):
        try:
            columns, rows = Query(sql).run(self.db, params)
        except (ValueError, KeyError) as ex:
            out = error(102, str(ex), cls=15) + done(0xFF if rpc else 0xFD, 0x0002, 0)
            return out + (bytes([0x79]) + struct.pack("<i", 0) + done(0xFE, 0x0002, 0, 0xE0) if rpc else b"")
        out = colmetadata(columns) + b"".join(row(r) for r in rows)
        if rpc:
            return out + done(0xFF, 0x0010, len(rows)) + bytes([0x79]) + struct.pack("<i", 0) + done(0xFE, 0, 0, 0xE0)
        return out + done(0xFD, 0x0010, len(rows))


def strip_headers(data):
    total = struct.unpack("<I", data[:4])[0]
    return data[total:]


def parse_rpc(data):
    """sp_executesql (ProcID 10): @stmt, @params, then the named values."""
    pos = 0
    if struct.unpack("<H", data[0:2])[0] == 0xFFFF:
        proc = struct.unpack("<H", data[2:4])[0]
        pos = 4
    else:
        n = struct.unpack("<H", data[0:2])[0]
        proc = data[2:2 + n * 2].decode("utf-16-le")
        pos = 2 + n * 2
    if proc not in (10, "sp_executesql"):
        raise ValueError("Only sp_executesql is served.")
    pos += 2  # option flags
    values = []
    while pos < len(data):
        n = data[pos]
        name = data[pos + 1:pos + 1 + n * 2].decode("utf-16-le")
        pos += 1 + n * 2 + 1  # status flags
        kind = data[pos]
        pos += 1
        if kind not in (NVARCHAR, BIGVARCHAR, 0xEF, 0xAF):
            raise ValueError("Unsupported parameter type 0x%02X" % kind)
        maxlen = struct.unpack("<H", data[pos:pos + 2])[0]
        pos += 2 + 5
        if maxlen == 0xFFFF:  # PLP
            total = struct.unpack("<Q", data[pos:pos + 8])[0]
            pos += 8
            raw = b""
            if total != 0xFFFFFFFFFFFFFFFF:
                while True:
                    chunk = struct.unpack("<I", data[pos:pos + 4])[0]
                    pos += 4
                    if chunk == 0:
                        break
                    raw += data[pos:pos + chunk]
                    pos += chunk
            value = None if total == 0xFFFFFFFFFFFFFFFF else raw
        else:
            length = struct.unpack("<H", data[pos:pos + 2])[0]
            pos += 2
            value = None if length == 0xFFFF else data[pos:pos + length]
            pos += 0 if length == 0xFFFF else length
        text = None if value is None else value.decode("utf-16-le" if kind in (NVARCHAR, 0xEF) else "cp1252")
        values.append((name, text))
    sql = values[0][1]
    return sql, {name.lower(): text for name, text in values[2:]}


def main():
    parser = argparse.ArgumentParser(description=__doc__, formatter_class=argparse.RawDescriptionHelpFormatter)
    parser.add_argument("--port", type=int, default=1433)
    parser.add_argument("--data", required=True)
    args = parser.parse_args()
    db = Database(args.data)
    server = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    server.bind(("127.0.0.1", args.port))
    server.listen(16)
    print("TDS stand-in on 127.0.0.1:%d" % server.getsockname()[1], flush=True)
    while True:
        conn, _ = server.accept()
        Session(conn, db).start()


if __name__ == "__main__":
    main()
