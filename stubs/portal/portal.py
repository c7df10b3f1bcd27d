#!/usr/bin/env python3
"""Portal stand-in: a small HTTP server on 127.0.0.1 that plays the account portal the tools post
to. It is not the real portal. It keeps accounts (balance, role, HWIDs, expiry, tool token), the
shop and what each account owns, season services, client updates, server registrations and
recharge orders in a JSON data file, and works every answer out from that file. Files (images,
downloads, the app update) are served from the folder "files" beside the data file.

    python3 stubs/portal/portal.py --port 8080 --data /tmp/portal-data.json

Point the tools at it with PORTAL_BASE_URL=http://127.0.0.1:8080. Recharge orders stay unpaid:
only POST /standin/markpaid (code), a test's own call, marks one paid.
"""
import argparse
import hashlib
import html
import json
import mimetypes
import os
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


def role(account):
    return int(account.get("phanquyen", 0))


def tools_account(store, form):
    """The account of a tools session, or None; blocked accounts have no session."""
    account = session_account(store, form)
    return account if account is not None and account.get("state", "active") != "blocked" else None


def gettoolsaccountinfo(store, form):
    a = tools_account(store, form)
    if a is None:
        return "ERR|INVALID_SESSION"
    fields = [a.get("hoten", ""), a["email"], money_text(a.get("money", 0)), "1" if a.get("state", "active") == "active" else "0",
              "1" if a.get("state") == "blocked" else "0", a.get("hwid", ""), str(a.get("id", 0)), a.get("hwid2", ""),
              str(role(a)), a.get("hethan", "")]
    return "OK|" + "|".join(fields)


def money_text(value):
    return ("%.2f" % float(value)).rstrip("0").rstrip(".")


def addtoolshwid(store, form):
    a = tools_account(store, form)
    if a is None:
        return {"ok": False, "message": "INVALID_SESSION"}
    hwid = form.get("hwid", "").strip()
    if not hwid:
        return {"ok": False, "message": "STR_HWID_EMPTY"}
    # The first HWID is bound for good.
    if a.get("hwid"):
        return {"ok": False, "message": "STR_HWID_ADD_FAIL"}
    a["hwid"] = hwid
    store.save()
    return {"ok": True, "message": "STR_HWID_ADD_SUCCESS"}


def addtoolshwid2(store, form):
    a = tools_account(store, form)
    if a is None:
        return {"ok": False, "message": "INVALID_SESSION"}
    hwid2 = form.get("hwid2", "").strip()
    if not hwid2:
        return {"ok": False, "message": "STR_HWID2_EMPTY"}
    price = float(store.data.get("hwid2_price", 20))
    if float(a.get("money", 0)) < price:
        return {"ok": False, "message": "STR_HWID2_ADD_FAIL"}
    a["money"] = float(a.get("money", 0)) - price
    a["hwid2"] = hwid2
    store.save()
    return {"ok": True, "message": "STR_HWID2_ADD_SUCCESS"}


def owned(store, a):
    return set(store.data.setdefault("owned", {}).setdefault(a["email"].lower(), []))


def shop_price(item, a, owned_ids, store):
    """Role 30+ pays nothing, role 20 the favoured price; an item whose group the account already
    owns costs its update price; khuyenmai is a percent off."""
    same_group = any(o["nhomshop"] == item["nhomshop"] for o in store.data["shop"]["items"] if o["id"] in owned_ids and o["id"] != item["id"])
    if role(a) >= 30:
        return 0.0, same_group
    base = float(item.get("gianguoiquen", item["gia"])) if role(a) == 20 else float(item["gia"])
    if same_group and float(item.get("giacapnhat", 0)) > 0:
        base = float(item["giacapnhat"])
    return max(0.0, base - base * int(item.get("khuyenmai", 0)) / 100.0), same_group


def matches(value, item_value):
    return value in ("", "all") or not value.isdigit() or int(value) <= 0 or int(value) == item_value


def getshoplist(store, form):
    a = tools_account(store, form)
    if a is None:
        return {"ok": False, "message": "INVALID_SESSION"}
    shop, mine = store.data["shop"], owned(store, a)
    data = []
    for item in shop["items"]:
        if form.get("hide_owned") == "1" and item["id"] in mine:
            continue
        if not (matches(form.get("publisher_filter", ""), item["loai"]) and matches(form.get("shop_group_filter", ""), item["nhomshop"])
                and matches(form.get("season_filter", ""), item["season"])):
            continue
        price, same_group = shop_price(item, a, mine, store)
        data.append(dict(item, effective_price=price, isOwned=int(item["id"] in mine), same_group_owned=int(same_group),
                         isUpdatePurchase=int(same_group and float(item.get("giacapnhat", 0)) > 0)))
    return {"ok": True, "publishers": shop["publishers"], "groups": shop["groups"], "seasons": shop["seasons"], "data": data}


def buyshop(store, form):
    a = tools_account(store, form)
    if a is None:
        return {"ok": False, "message": "INVALID_SESSION"}
    item = next((i for i in store.data["shop"]["items"] if str(i["id"]) == form.get("idshop", "")), None)
    mine = owned(store, a)
    if item is None or item["id"] in mine:
        return {"ok": False, "message": "STR_BUY_FAIL"}
    price, _ = shop_price(item, a, mine, store)
    if float(a.get("money", 0)) < price:
        return {"ok": False, "message": "STR_NOT_ENOUGH_MONEY"}
    a["money"] = float(a.get("money", 0)) - price
    store.data["owned"][a["email"].lower()].append(item["id"])
    store.save()
    return {"ok": True, "message": "STR_BUY_SUCCESS"}


# The season-service form shows these refusals as they are, so they are text, not keys.
SESSION_TEXT = "Your session is no longer valid: log in to the tool again."


def getseasonserviceoptions(store, form):
    a = tools_account(store, form)
    if a is None:
        return {"ok": False, "message": SESSION_TEXT}
    return {"ok": True, "money": float(a.get("money", 0)), "data": store.data.get("season_services", [])}


def buyseasonservice(store, form):
    a = tools_account(store, form)
    if a is None:
        return {"ok": False, "message": SESSION_TEXT}
    option = next((o for o in store.data.get("season_services", []) if str(o["congty"]) == form.get("congty")
                   and o["season"] == form.get("season") and o["ver"] == form.get("ver")), None)
    if option is None:
        return {"ok": False, "message": "This service option is not offered."}
    price = float(option["price"])
    if float(a.get("money", 0)) < price:
        return {"ok": False, "message": "Not enough balance: the service costs %s USD and the balance is %s USD."
                % (money_text(price), money_text(a.get("money", 0))), "price": price, "money": float(a.get("money", 0))}
    a["money"] = float(a.get("money", 0)) - price
    store.data.setdefault("season_purchases", []).append({"email": a["email"], "congty": option["congty"], "season": option["season"], "ver": option["ver"]})
    store.save()
    return {"ok": True, "price": price, "money": a["money"]}


def capnhat(store, form, base_url):
    loai = form.get("loai", "0")
    lang = form.get("lang", "vi")
    rows = [u for u in store.data.get("client_updates", [])
            if (loai in ("", "0") or str(u["loai"]) == loai) and u.get("lang", lang) == lang]
    return {"ok": True, "data": [dict(u, download_url=absolute(base_url, u.get("download_url", ""))) for u in rows]}


def absolute(base_url, path):
    return path if not path or path.startswith("http") else base_url + "/" + path.lstrip("/")


def server_register_info(store, form, base_url):
    a = tools_account(store, form)
    if a is None:
        return {"ok": False, "message": "INVALID_SESSION"}
    mine = [s for s in store.data.get("servers", []) if s["email"].lower() == a["email"].lower()]
    info = dict(store.data.get("server_tool", {}))
    info["download"] = absolute(base_url, info.get("download", ""))
    return dict(info, ok=True, max_ip=int(a.get("max_ip", 1)), used_ip=len(mine))


def server_register_save(store, form):
    a = tools_account(store, form)
    if a is None:
        return {"ok": False, "message": "INVALID_SESSION"}
    mine = [s for s in store.data.get("servers", []) if s["email"].lower() == a["email"].lower()]
    if len(mine) >= int(a.get("max_ip", 1)):
        return {"ok": False, "message": "STR_SERVER_LIMIT"}
    store.data.setdefault("servers", []).append({"email": a["email"], "servername": form.get("servername", ""),
                                                 "ip": form.get("ip", ""), "hwid_server": form.get("hwid_server", "")})
    store.save()
    return {"ok": True, "message": "STR_SERVER_REGISTER_SUCCESS"}


def qqwechatrates(store, form):
    if tools_account(store, form) is None:
        return {"success": False, "message": "INVALID_SESSION"}
    rates = store.data.get("rates", {})
    return {"success": True, "rate_cny": rates.get("cny", 0), "rate_vnd": rates.get("vnd", 0)}


def createqqwechatrecharge(store, form, base_url):
    a = tools_account(store, form)
    if a is None:
        return {"success": False, "message": "INVALID_SESSION"}
    try:
        amount = float(form.get("amount", "0"))
    except ValueError:
        amount = 0
    if amount <= 0 or form.get("method") not in ("WECHAT", "QQPAY", "SEPAY"):
        return {"success": False, "message": "STR_RECHARGE_CREATE_FAIL"}
    code = "NAP" + secrets.token_hex(4).upper()
    store.data.setdefault("orders", []).append({"code": code, "email": a["email"], "method": form["method"], "amount": amount, "status": "pending"})
    store.save()
    return {"success": True, "code": code, "qr_url": base_url + "/images/payment-qrcode.png"}


def finishqqwechatrecharge(store, form):
    a = tools_account(store, form)
    if a is None:
        return {"success": False, "message": "INVALID_SESSION"}
    order = next((o for o in store.data.get("orders", []) if o["code"] == form.get("code") and o["email"] == a["email"]), None)
    # Billing stand-in: an order counts as paid only after a test marked it so.
    if order is None or order["status"] != "paid":
        return {"success": False, "message": "STR_RECHARGE_FINISH_FAIL"}
    order["status"] = "done"
    a["money"] = float(a.get("money", 0)) + order["amount"]
    store.save()
    return {"success": True, "money": a["money"]}


def paypal_page(store, form):
    """The page the account page's PayPal form opens, worked out from what it posted; as a billing
    stand-in it takes no payment."""
    a = tools_account(store, form)
    try:
        amount = float(form.get("amount", "0"))
    except ValueError:
        amount = 0
    if a is None:
        text = SESSION_TEXT
    elif amount <= 0:
        text = "The amount is not valid."
    else:
        text = "Deposit of %s USD to %s. No payment is taken here: the balance stays %s USD." % (
            money_text(amount), a["email"], money_text(a.get("money", 0)))
    return ("<html><body><h1>PayPal deposit (stand-in)</h1><p>%s</p></body></html>" % html.escape(text)).encode("utf-8")


def markpaid(store, form):
    order = next((o for o in store.data.get("orders", []) if o["code"] == form.get("code")), None)
    if order is None or order["status"] != "pending":
        return {"ok": False}
    order["status"] = "paid"
    store.save()
    return {"ok": True}


ROUTES = {
    "register/checksvlogin": checksvlogin,
    "register/checksvsession": checksvsession,
    "register/checksvregister": checksvregister,
    "register/gettoolsaccountinfo": gettoolsaccountinfo,
    "register/addtoolshwid": addtoolshwid,
    "register/addtoolshwid2": addtoolshwid2,
    "datatable/getshoplist": getshoplist,
    "datatable/buyshop": buyshop,
    "datatable/getseasonserviceoptions": getseasonserviceoptions,
    "datatable/buyseasonservice": buyseasonservice,
    "datatable/capnhat": lambda s, f: capnhat(s, f, Handler.base_url),
    "datatable/server_register_info": lambda s, f: server_register_info(s, f, Handler.base_url),
    "datatable/server_register_save": server_register_save,
    "payment/qqwechatrates": qqwechatrates,
    "dataadd/qqwechatrates": qqwechatrates,
    "payment/createqqwechatrecharge": lambda s, f: createqqwechatrecharge(s, f, Handler.base_url),
    "payment/finishqqwechatrecharge": finishqqwechatrecharge,
}


class Handler(BaseHTTPRequestHandler):
    store = None
    base_url = ""

    def do_GET(self):
        path = urllib.parse.unquote(urllib.parse.urlparse(self.path).path)
        if path == "/paypaldeposit":
            page = "<html><body><h1>PayPal deposit (stand-in)</h1><p>No payment is taken here.</p></body></html>"
            self.reply(200, page.encode("utf-8"), "text/html; charset=utf-8")
            return
        root = os.path.realpath(os.path.join(os.path.dirname(self.store.path), "files"))
        target = os.path.realpath(os.path.join(root, path.lstrip("/")))
        if not target.startswith(root + os.sep) or not os.path.isfile(target):
            self.reply(404, b"not found", "text/plain")
            return
        with open(target, "rb") as f:
            self.reply(200, f.read(), mimetypes.guess_type(target)[0] or "application/octet-stream")

    def do_POST(self):
        path = urllib.parse.urlparse(self.path).path
        if path == "/standin/markpaid":
            route = markpaid
        elif path == "/paypaldeposit":
            route = paypal_page
        else:
            prefix = next((p for p in (PREFIX, "/dataload-ajax/") if path.startswith(p)), None)
            route = ROUTES.get(path[len(prefix):]) if prefix else None
        if route is None:
            self.reply(404, {"ok": False, "message": "NOT_FOUND"})
            return
        length = int(self.headers.get("Content-Length") or 0)
        body = self.rfile.read(length).decode("utf-8")
        form = {k: v[0] for k, v in urllib.parse.parse_qs(body, keep_blank_values=True).items()}
        with self.store.lock:
            answer = route(self.store, form)
        if isinstance(answer, bytes):
            self.reply(200, answer, "text/html; charset=utf-8")
        else:
            self.reply(200, answer)

    def reply(self, status, payload, content_type="application/json; charset=utf-8"):
        if isinstance(payload, str):
            payload, content_type = payload.encode("utf-8"), "text/plain; charset=utf-8"
        data = (payload if isinstance(payload, bytes) else json.dumps(payload, ensure_ascii=False).encode("utf-8"))
        self.send_response(status)
        self.send_header("Content-Type", content_type)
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
    Handler.base_url = "http://127.0.0.1:%d" % server.server_address[1]
    print("portal stand-in on http://127.0.0.1:%d" % server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
