#!/usr/bin/env python3
"""Portal stand-in: a small HTTP server on 127.0.0.1 that plays the account portal the tools post
to. It is not the real portal. It keeps accounts, tool tokens and server registrations in a JSON
data file and works every answer out from that file.

    python3 stubs/portal/portal.py --port 8080 --data /tmp/portal-data.json

Point the tools at it with PORTAL_BASE_URL=http://127.0.0.1:8080.
"""
import argparse
import hashlib
import json
import secrets
import threading
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

PREFIX = "/admin/dataload-ajax/"


class Store:
    def __init__(self, path):
        self.path = path
        self.lock = threading.Lock()
        with open(path, encoding="utf-8") as f:
            self.data = json.load(f)

    def save(self):
        with open(self.path, "w", encoding="utf-8") as f:
            json.dump(self.data, f, ensure_ascii=False, indent=2)

    def account(self, email):
        email = (email or "").strip().lower()
        return next((a for a in self.data.get("accounts", []) if a["email"].lower() == email), None)


def password_hash(password):
    return hashlib.sha256(password.encode("utf-8")).hexdigest()


def session_account(store, form):
    """The account whose saved token and email match the request, or None."""
    account = store.account(form.get("email"))
    token = form.get("toolstoken", "")
    if account is None or not token or account.get("token") != token:
        return None
    return account


def checksvlogin(store, form):
    email, password, hwid = form.get("email", ""), form.get("matkhau", ""), form.get("hwid", "")
    if not email or not password:
        return {"ok": False, "message": "INVALID_INPUT"}
    account = store.account(email)
    if account is None or account.get("password_sha256") != password_hash(password):
        return {"ok": False, "message": "INVALID_LOGIN"}
    if account.get("state") == "inactive":
        return {"ok": False, "message": "ACCOUNT_INACTIVE"}
    if account.get("state") == "blocked":
        return {"ok": False, "message": "ACCOUNT_BLOCKED"}
    if not hwid:
        return {"ok": False, "message": "INVALID_HWID"}
    # The first login binds the device; later logins must come from it.
    if account.get("hwid") and account["hwid"] != hwid:
        return {"ok": False, "message": "INVALID_HWID"}
    account["hwid"] = hwid
    account["token"] = secrets.token_hex(24)
    store.save()
    return {"ok": True, "toolstoken": account["token"], "email": account["email"], "phanquyen": account.get("phanquyen", 0)}


def checksvsession(store, form):
    account = session_account(store, form)
    if account is None or account.get("state", "active") != "active":
        return {"ok": False, "message": "INVALID_SESSION"}
    if account.get("hwid") and account["hwid"] != form.get("hwid", ""):
        return {"ok": False, "message": "INVALID_HWID"}
    return {"ok": True, "email": account["email"], "phanquyen": account.get("phanquyen", 0)}


def checksvregister(store, form):
    """Is this machine's hardware code a server registered to the logged-in account?"""
    account = session_account(store, form)
    if account is None:
        return {"ok": False, "message": "INVALID_SESSION"}
    hwid = form.get("hwid", "")
    server = next((s for s in store.data.get("servers", [])
                   if s["email"].lower() == account["email"].lower() and s["hwid_server"] == hwid), None)
    if server is None:
        return {"ok": False, "message": "SERVER_NOT_REGISTERED", "email": account["email"]}
    return {"ok": True, "email": account["email"], "code": server["servername"], "registered_ip": server["ip"]}


ROUTES = {
    "register/checksvlogin": checksvlogin,
    "register/checksvsession": checksvsession,
    "register/checksvregister": checksvregister,
}


class Handler(BaseHTTPRequestHandler):
    store = None

    def do_POST(self):
        path = urllib.parse.urlparse(self.path).path
        route = ROUTES.get(path[len(PREFIX):]) if path.startswith(PREFIX) else None
        if route is None:
            self.reply(404, {"ok": False, "message": "NOT_FOUND"})
            return
        length = int(self.headers.get("Content-Length") or 0)
        body = self.rfile.read(length).decode("utf-8")
        form = {k: v[0] for k, v in urllib.parse.parse_qs(body, keep_blank_values=True).items()}
        with self.store.lock:
            self.reply(200, route(self.store, form))

    def reply(self, status, payload):
        data = (payload if isinstance(payload, bytes) else json.dumps(payload, ensure_ascii=False).encode("utf-8"))
        self.send_response(status)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, fmt, *args):
        pass


def main():
    parser = argparse.ArgumentParser(description=__doc__)
    parser.add_argument("--port", type=int, default=8080)
    parser.add_argument("--data", required=True)
    args = parser.parse_args()
    Handler.store = Store(args.data)
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("portal stand-in on http://127.0.0.1:%d" % server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
