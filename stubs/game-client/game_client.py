#!/usr/bin/env python3
"""Stand-in game client for 003's connect page: not the real game client. It connects to the
page's TCP port, turns the commands it reads (from the command line or, one a line, from
standard input) into the page's packet lines, and prints every line the page sends back.

    python3 stubs/game-client/game_client.py --port 4000 "hello acc1 Hero HW-1 4242" "violation Software CheatEngine"

Commands:
    hello ACCOUNT CHARACTER HWID PID   a game client signs on (the character name goes as hex)
    violation TYPE SOFTWARE            report what was found (both go as hex)
    vip PID MODE WANIP HWID            a launcher VIP session (MODE is IP or HWID)
    ping
    raw TEXT                           send TEXT as it is, as one line
    rawbytes N                         send N bytes of 'A' with no line end (an oversized packet)
"""
import argparse
import shlex
import socket
import sys
import threading


def hexed(text):
    return text.encode("utf-8").hex()


def packet(command):
    parts = shlex.split(command)
    if not parts:
        return None
    name, args = parts[0].lower(), parts[1:]
    if name == "hello":
        account, character, hwid, pid = args
        return ("HELLO|%s|%s|%s|%s\n" % (account, hexed(character), hwid, pid)).encode("ascii")
    if name == "violation":
        kind, software = args
        return ("VIOLATION|%s|%s\n" % (hexed(kind), hexed(software))).encode("ascii")
    if name == "vip":
        pid, mode, wan_ip, hwid = args
        return ("LAUNCHER_VIP|%s|%s|%s|%s\n" % (pid, mode, wan_ip, hwid)).encode("ascii")
    if name == "ping":
        return b"PING\n"
    if name == "raw":
        return (command.split(None, 1)[1] + "\n").encode("utf-8")
    if name == "rawbytes":
        return b"A" * int(args[0])
    raise SystemExit("unknown command: " + command)


def main():
    parser = argparse.ArgumentParser(description=__doc__, formatter_class=argparse.RawDescriptionHelpFormatter)
    parser.add_argument("--host", default="127.0.0.1")
    parser.add_argument("--port", type=int, required=True)
    parser.add_argument("commands", nargs="*")
    args = parser.parse_args()

    sock = socket.create_connection((args.host, args.port), timeout=10)
    sock.settimeout(None)

    def read_replies():
        with sock.makefile("r", encoding="ascii", newline="\n") as replies:
            for line in replies:
                print(line.rstrip("\n"), flush=True)
        print("CLOSED", flush=True)

    reader = threading.Thread(target=read_replies, daemon=True)
    reader.start()
    commands = args.commands or (line.strip() for line in sys.stdin)
    for command in commands:
        data = packet(command)
        if data:
            try:
                sock.sendall(data)
            except OSError:
                break
    if args.commands:
        sock.shutdown(socket.SHUT_WR)
    reader.join(timeout=10)


if __name__ == "__main__":
    main()
