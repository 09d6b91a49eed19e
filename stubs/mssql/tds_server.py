#!/usr/bin/env python3
"""Stand-in for the SQL Server that holds the Manage database.

A small TDS 7.4 server on this machine that hands the SQL it receives on to a SQLite database
file, turning the T-SQL that the add-in sends into SQLite's dialect, and sends the results back.
A new database file is made from schema.sql beside this script.

    python3 tds_server.py HOST PORT DATABASE_FILE
"""
import os
import re
import socketserver
import sqlite3
import struct
import sys
from datetime import datetime, timedelta

COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # SQL_Latin1_General_CP1_CI_AS
SELECT, INSERT, DELETE, UPDATE = 0xC1, 0xC3, 0xC4, 0xC5

# A column's value comes back in the SQL Server type that its declared type names: whole numbers
# carry their size, bit comes back as bool and datetime as datetime (each turned from SQLite's text).
for name, size in {"TINYINT": 1, "SMALLINT": 2, "INT": 4, "INTEGER": 4, "BIGINT": 8}.items():
    sqlite3.register_converter(name, type(name, (int,), {"size": size}))
sqlite3.register_converter("BIT", lambda data: int(data) != 0)
sqlite3.register_converter("DATETIME", lambda data: datetime.fromisoformat(data.decode()))


# ---------------------------------------------------------------- T-SQL into SQLite

def translate(sql):
    """Splits a T-SQL batch into statements, each in SQLite's dialect."""
    literals = []

    def keep(m):
        literals.append(m.group(2))
        return "\0%d\0" % (len(literals) - 1)

    # String literals are set aside, with an N prefix dropped, so that nothing below changes them.
    code = re.sub(r"(\bN)?('(?:[^']|'')*')", keep, sql)
    code = re.sub(r"(?i)\bGETDATE\(\)", "datetime('now', 'localtime')", code)
    code = re.sub(r"(?i)\bint\s+identity\s*\([^()]*\)\s*primary\s+key\b", "INTEGER PRIMARY KEY", code)
    code = re.sub(r"(?i)(\[?\w+\]?\.)?\[?dbo\]?\.", "", code)
    code = re.sub(r"(?i)\bsys\.(tables|columns|extended_properties)\b", r"sys_\1", code)
    code = re.sub(r"(?i)\bOBJECT_ID\(([^()]*)\)",
                  r"(SELECT rowid FROM sqlite_master WHERE type = 'table' AND lower(name) = lower(\1))", code)
    top = re.compile(r"(?i)\bselect\s+top\s*\(?\s*(\d+)\s*\)?\s+")
    m = top.search(code)
    while m:
        start = m.start() + len("select ")
        code = code[:m.start()] + "select " + code[m.end():]
        depth, end = 0, len(code)
        for j in range(start, len(code)):
            if code[j] == "(":
                depth += 1
            elif code[j] == ")":
                if depth == 0:
                    end = j
                    break
                depth -= 1
        code = code[:end] + " LIMIT " + m.group(1) + " " + code[end:]
        m = top.search(code)
    restore = lambda s: re.sub("\0(\\d+)\0", lambda x: literals[int(x.group(1))], s)
    return [restore(s) for s in code.split(";") if s.strip()]


def literal_value(text, params):
    """The value of a procedure argument: a @parameter, a string or a number."""
    text = text.strip()
    if text.startswith("@"):
        return params[text[1:]]
    if re.match(r"(?i)^N?'", text):
        return text[text.index("'") + 1:-1].replace("''", "'")
    return float(text) if "." in text else int(text)


class Database:
    def __init__(self, path):
        self.db = sqlite3.connect(path, timeout=30, isolation_level=None, check_same_thread=False,
                                  detect_types=sqlite3.PARSE_DECLTYPES)
        self.db.executescript("""
CREATE TABLE IF NOT EXISTS sys_extended_properties (major_id INTEGER, minor_id INTEGER, name TEXT, value TEXT);
CREATE TEMP VIEW sys_tables AS SELECT rowid AS object_id, name FROM sqlite_master
    WHERE type = 'table' AND name NOT LIKE 'sys\\_%' ESCAPE '\\' AND name NOT LIKE 'sqlite\\_%' ESCAPE '\\';
CREATE TEMP VIEW sys_columns AS SELECT t.object_id AS object_id, p.name AS name, p.cid + 1 AS column_id
    FROM sys_tables t, pragma_table_info(t.name) p;
CREATE TEMP VIEW sysobjects AS SELECT object_id AS id, name, 'U' AS TYPE FROM sys_tables;
""")

    def run(self, sql, params):
        """Runs a batch; yields (columns, rows, curcmd, rowcount) per statement."""
        for stmt in translate(sql):
            m = re.match(r"(?is)^\s*EXEC(?:UTE)?\s+sys\.sp_(add|drop)extendedproperty\s+(.*)$", stmt)
            if m:
                yield self.extended_property(m.group(1), m.group(2), params)
                continue
            cur = self.db.execute(stmt, params)
            if cur.description:
                yield [d[0] for d in cur.description], cur.fetchall(), SELECT, 0
            else:
                verb = stmt.split(None, 1)[0].upper()
                yield None, None, {"INSERT": INSERT, "DELETE": DELETE, "UPDATE": UPDATE}.get(verb, 0), max(cur.rowcount, 0)

    def extended_property(self, verb, args, params):
        named = {}
        for part in re.findall(r"@(\w+)\s*=\s*((?:N?'(?:[^']|'')*')|[^,]+)", args):
            named[part[0].lower()] = literal_value(part[1], params)
        major = self.db.execute("SELECT object_id FROM sys_tables WHERE lower(name) = lower(?)",
                                (named.get("level1name"),)).fetchone()
        if major is None:
            raise sqlite3.OperationalError("Object is invalid. Extended properties are not permitted on '%s'." % named.get("level1name"))
        minor = 0
        if named.get("level2name") is not None:
            row = self.db.execute("SELECT column_id FROM sys_columns WHERE object_id = ? AND lower(name) = lower(?)",
                                  (major[0], named["level2name"])).fetchone()
            minor = row[0] if row else -1
        key = (major[0], minor, named["name"])
        exists = self.db.execute("SELECT count(1) FROM sys_extended_properties WHERE major_id = ? AND minor_id = ? AND name = ?", key).fetchone()[0]
        if verb.lower() == "add":
            if exists:
                raise sqlite3.OperationalError("Property cannot be added. Property '%s' already exists." % named["name"])
            self.db.execute("INSERT INTO sys_extended_properties VALUES (?, ?, ?, ?)", key + (named.get("value"),))
        else:
            if not exists:
                raise sqlite3.OperationalError("Property cannot be updated or deleted. Property '%s' does not exist." % named["name"])
            self.db.execute("DELETE FROM sys_extended_properties WHERE major_id = ? AND minor_id = ? AND name = ?", key)
        return None, None, 0, 0


# ---------------------------------------------------------------- TDS encoding

def b_varchar(s):
    data = s.encode("utf-16-le")
    return bytes([len(s)]) + data


def us_varchar(s):
    return struct.pack("<H", len(s)) + s.encode("utf-16-le")


def envchange(kind, new, old):
    body = bytes([kind]) + new + old
    return b"\xE3" + struct.pack("<H", len(body)) + body


def done(token, status, curcmd, rowcount):
    return bytes([token]) + struct.pack("<HHQ", status, curcmd, rowcount)


def error(message, number=50000):
    body = struct.pack("<iBB", number, 1, 16) + us_varchar(message) + b_varchar("mssql") + b_varchar("") + struct.pack("<i", 1)
    return b"\xAA" + struct.pack("<H", len(body)) + body


def result_set(columns, rows):
    kinds = []
    for i in range(len(columns)):
        values = [r[i] for r in rows if r[i] is not None]
        if values and all(isinstance(v, bool) for v in values):
            kinds.append(("bit", 1))
        elif values and all(isinstance(v, datetime) for v in values):
            kinds.append(("datetime", 8))
        elif values and all(isinstance(v, int) for v in values):
            # An expression's whole numbers come back as int when they fit in 32 bits, as count(*) does.
            kinds.append(("int", max(getattr(v, "size", 4 if -2 ** 31 <= v < 2 ** 31 else 8) for v in values)))
        elif values and all(isinstance(v, (int, float)) for v in values):
            kinds.append(("float", 8))
        else:
            kinds.append(("str", 0))
    out = bytearray(b"\x81" + struct.pack("<H", len(columns)))
    for name, (kind, size) in zip(columns, kinds):
        out += struct.pack("<IH", 0, 0x0001)
        out += {"int": b"\x26", "bit": b"\x68", "float": b"\x6D", "datetime": b"\x6F"}.get(kind, b"\xE7\xFF\xFF" + COLLATION)
        out += bytes([size]) if size else b""
        out += b_varchar(name)
    for row in rows:
        out += b"\xD1"
        for v, (kind, size) in zip(row, kinds):
            if kind == "str":
                if v is None:
                    out += b"\xFF" * 8
                    continue
                data = (v.hex() if isinstance(v, bytes) else str(v)).encode("utf-16-le")
                out += struct.pack("<Q", len(data))
                if data:
                    out += struct.pack("<I", len(data)) + data
                out += struct.pack("<I", 0)
            elif v is None:
                out += b"\x00"
            elif kind == "datetime":  # days since 1900 and the time in 1/300 seconds
                days, ticks = divmod(round((v - datetime(1900, 1, 1)) / timedelta(seconds=1) * 300), 86400 * 300)
                out += b"\x08" + struct.pack("<iI", days, ticks)
            else:
                out += bytes([size]) + (struct.pack("<d", float(v)) if kind == "float" else int(v).to_bytes(size, "little", signed=size > 1))
    return bytes(out)


class Reader:
    def __init__(self, data, pos=0):
        self.data, self.pos = data, pos

    def take(self, n):
        self.pos += n
        return self.data[self.pos - n:self.pos]

    def unpack(self, fmt):
        return struct.unpack(fmt, self.take(struct.calcsize(fmt)))[0]

    def text(self, chars):
        return self.take(chars * 2).decode("utf-16-le")

    def skip_headers(self):
        self.take(self.unpack("<I") - 4)

    def plp(self):
        total = self.unpack("<Q")
        if total == 0xFFFFFFFFFFFFFFFF:
            return None
        data = bytearray()
        while True:
            n = self.unpack("<I")
            if n == 0:
                return bytes(data)
            data += self.take(n)

    def param_value(self):
        """Reads TYPE_INFO and the value of one RPC parameter."""
        t = self.unpack("B")
        if t in (0xE7, 0xA7, 0xEF, 0xAF, 0xA5, 0xAD):  # n/var/char, var/binary
            maxlen = self.unpack("<H")
            if t != 0xA5 and t != 0xAD:
                self.take(5)
            if maxlen == 0xFFFF:
                data = self.plp()
            else:
                n = self.unpack("<H")
                data = None if n == 0xFFFF else self.take(n)
            if data is None or t in (0xA5, 0xAD):
                return data
            return data.decode("utf-16-le" if t in (0xE7, 0xEF) else "cp1252")
        if t in (0x6A, 0x6C):  # decimal, numeric
            self.take(1)
            scale = (self.take(2))[1]
            n = self.unpack("B")
            if n == 0:
                return None
            sign = self.unpack("B")
            value = int.from_bytes(self.take(n - 1), "little") / (10 ** scale)
            return value if sign else -value
        self.take(1)  # length of a fixed-size nullable type
        n = self.unpack("B")
        if n == 0:
            return None
        data = self.take(n)
        if t == 0x26:  # intN
            return int.from_bytes(data, "little", signed=True)
        if t == 0x68:  # bitN
            return data[0]
        if t == 0x6D:  # fltN
            return struct.unpack("<f" if n == 4 else "<d", data)[0]
        if t == 0x6F:  # datetimeN
            if n == 4:
                days, minutes = struct.unpack("<HH", data)
                value = datetime(1900, 1, 1) + timedelta(days=days, minutes=minutes)
            else:
                days, ticks = struct.unpack("<iI", data)
                value = datetime(1900, 1, 1) + timedelta(days=days, milliseconds=ticks * 10 / 3)
            return value.strftime("%Y-%m-%d %H:%M:%S.%f")[:23]
        raise sqlite3.OperationalError("parameter type 0x%02X is not supported" % t)


# ---------------------------------------------------------------- the server

class Handler(socketserver.BaseRequestHandler):
    def setup(self):
        self.db = Database(self.server.path)
        self.transaction = 0

    def finish(self):
        self.db.db.close()

    def read_message(self):
        data, kind = bytearray(), None
        while True:
            head = self.recv_exact(8)
            if head is None:
                return None, None
            kind, status, length = head[0], head[1], struct.unpack(">H", head[2:4])[0]
            data += self.recv_exact(length - 8)
            if status & 0x01:
                return kind, bytes(data)

    def recv_exact(self, n):
        buf = bytearray()
        while len(buf) < n:
            chunk = self.request.recv(n - len(buf))
            if not chunk:
                return None
            buf += chunk
        return bytes(buf)

    def send(self, payload, kind=0x04):
        size = 4096 - 8
        chunks = [payload[i:i + size] for i in range(0, len(payload), size)] or [b""]
        for i, chunk in enumerate(chunks):
            last = i == len(chunks) - 1
            self.request.sendall(struct.pack(">BBHHBB", kind, 1 if last else 0, len(chunk) + 8, 0, (i + 1) % 256, 0) + chunk)

    def handle(self):
        while True:
            kind, data = self.read_message()
            if kind is None:
                return
            if kind == 0x12:
                self.send(self.prelogin())
            elif kind == 0x10:
                self.send(self.login(data))
            elif kind == 0x01:
                r = Reader(data)
                r.skip_headers()
                self.send(self.batch(r.text((len(data) - r.pos) // 2), {}, False))
            elif kind == 0x03:
                self.send(self.rpc(data))
            elif kind == 0x0E:
                self.send(self.transaction_request(data))
            elif kind == 0x06:
                self.send(done(0xFD, 0x20, 0, 0))

    def prelogin(self):
        options = [(0x00, bytes([11, 0, 0x0C, 0x38, 0, 0])), (0x01, b"\x02"), (0x02, b"\x00"), (0x03, b""), (0x04, b"\x00")]
        offset = len(options) * 5 + 1
        head, body = bytearray(), bytearray()
        for token, value in options:
            head += struct.pack(">BHH", token, offset + len(body), len(value))
            body += value
        return bytes(head) + b"\xFF" + bytes(body)

    def login(self, data):
        packet_size = struct.unpack("<I", data[8:12])[0]
        offset, chars = struct.unpack("<HH", data[68:72])
        database = Reader(data, offset).text(chars) or "master"
        loginack = b"\x01" + bytes([0x74, 0, 0, 4]) + b_varchar("Microsoft SQL Server") + bytes([11, 0, 0x0C, 0x38])
        return (envchange(1, b_varchar(database), b_varchar("master"))
                + envchange(7, bytes([5]) + COLLATION, b"\x00")
                + b"\xAD" + struct.pack("<H", len(loginack)) + loginack
                + envchange(4, b_varchar(str(packet_size)), b_varchar("4096"))
                + done(0xFD, 0, 0, 0))

    def batch(self, sql, params, in_proc):
        token = 0xFF if in_proc else 0xFD
        out = bytearray()
        try:
            results = list(self.db.run(sql, params))
        except (sqlite3.Error, KeyError, ValueError) as e:
            return error(str(e)) + (b"" if in_proc else done(0xFD, 0x02, 0, 0))
        for i, (columns, rows, curcmd, count) in enumerate(results):
            more = 0x01 if (i < len(results) - 1 or in_proc) else 0
            if columns is not None:
                out += result_set(columns, rows)
                count = len(rows)
            out += done(token, 0x10 | more, curcmd, count)
        return bytes(out) or done(token, 0x01 if in_proc else 0, 0, 0)

    def rpc(self, data):
        r = Reader(data)
        r.skip_headers()
        length = r.unpack("<H")
        proc = r.unpack("<H") if length == 0xFFFF else r.text(length)
        r.take(2)
        values = []
        while r.pos < len(data) and data[r.pos] not in (0x80, 0xFF):
            name = r.text(r.unpack("B"))
            r.take(1)
            try:
                values.append((name.lstrip("@"), r.param_value()))
            except sqlite3.Error as e:
                return error(str(e)) + done(0xFE, 0x02, 0, 0)
        if proc not in (10, "sp_executesql") or not values:
            return error("Only sp_executesql is supported.") + done(0xFE, 0x02, 0, 0)
        params = dict(values[2:])
        out = self.batch(values[0][1], params, True)
        failed = out.startswith(b"\xAA")
        return out + b"\x79" + struct.pack("<i", 0) + done(0xFE, 0x02 if failed else 0, 0, 0)

    def transaction_request(self, data):
        r = Reader(data)
        r.skip_headers()
        request = r.unpack("<H")
        try:
            if request == 5:  # begin, with its isolation level and name
                self.db.db.execute("BEGIN")
                self.transaction += 1
                change = envchange(8, b"\x08" + struct.pack("<Q", self.transaction), b"\x00")
            elif request in (7, 8):  # commit, rollback
                self.db.db.execute("COMMIT" if request == 7 else "ROLLBACK")
                change = envchange(9 if request == 7 else 10, b"\x00", b"\x08" + struct.pack("<Q", self.transaction))
            else:
                return error("Transaction request %d is not supported." % request) + done(0xFD, 0x02, 0, 0)
        except sqlite3.Error as e:
            return error(str(e)) + done(0xFD, 0x02, 0, 0)
        return change + done(0xFD, 0, 0, 0)


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    host, port, path = sys.argv[1], int(sys.argv[2]), sys.argv[3]
    if not os.path.exists(path):
        db = sqlite3.connect(path)
        with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "schema.sql"), encoding="utf-8") as f:
            db.executescript(f.read())
        db.close()
    server = Server((host, port), Handler)
    server.path = path
    print("mssql stand-in on %s:%d, database %s" % (host, port, path), flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
