#!/usr/bin/env python3
"""Stand-in for the card terminal, on 127.0.0.1:<port> (default 8088).

Each connection sends one SaleCommand as a JSON line and gets one receiptResponse line back: the
slip ("rawReceipt") with the base, the tip and their total, "receiptNumber" = txnPosTxnId and
"error" null; or "error" set when an amount is not a number or txnType is not "sale".
Usage: card-machine.py [port]"""
import json
import socketserver
import sys
from decimal import Decimal, InvalidOperation


def sale(command):
    number = command.get("txnPosTxnId")
    if command.get("txnType") != "sale":
        return {"rawReceipt": None, "receiptNumber": number, "error": "unsupported txnType: %s" % command.get("txnType")}
    try:
        base = Decimal(command.get("txnAmtBase") or "")
        tip = Decimal(command.get("txnAmtTip") or "0")
        if not (base.is_finite() and tip.is_finite()):
            raise InvalidOperation
    except InvalidOperation:
        return {"rawReceipt": None, "receiptNumber": number, "error": "amount is not a number"}
    slip = "\n".join(["CARD SALE", "TXN %s" % number, "BASE  %.2f" % base, "TIP   %.2f" % tip,
                      "TOTAL %.2f" % (base + tip), "APPROVED"])
    return {"rawReceipt": slip, "receiptNumber": number, "error": None}


class Terminal(socketserver.StreamRequestHandler):
    def handle(self):
        line = self.rfile.readline()
        try:
            command = json.loads(line)
            reply = sale(command) if isinstance(command, dict) else {"rawReceipt": None, "receiptNumber": None, "error": "not a SaleCommand"}
        except ValueError:
            reply = {"rawReceipt": None, "receiptNumber": None, "error": "not a SaleCommand"}
        self.wfile.write((json.dumps(reply) + "\n").encode())


if __name__ == "__main__":
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8088
    socketserver.ThreadingTCPServer(("127.0.0.1", port), Terminal).serve_forever()
