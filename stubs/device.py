#!/usr/bin/env python3
"""Stand-in for a Modbus RTU IO module, for tests and for trying the program without hardware.

It opens a pseudo-terminal in raw mode, links its slave end at the given path (e.g. /tmp/ttyIO)
and answers Modbus RTU requests for its station and for 254: function codes 1, 2, 3, 4, 5, 6,
15 and 16 over in-memory tables of coils, discrete inputs, holding and input registers (65536
each). Input register 1000 holds its station number. A frame with a bad CRC or for another
station gets no answer; an unknown function gets exception 01. Each request and reply is
printed as hex, one line each ("REQ ..." / "RSP ...").

    python3 stubs/device.py /tmp/ttyIO --station 1 --di 1,0,1,1 --ai 235,100 --hr 1005=0x55AA
"""
import argparse
import os
import pty
import select
import signal
import struct
import sys
import tty


def crc16(data):
    crc = 0xFFFF
    for byte in data:
        crc ^= byte
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return crc


def with_crc(frame):
    return frame + struct.pack("<H", crc16(frame))


def numbers(text):
    return [int(value, 0) for value in text.split(",") if value != ""]


class Device:
    def __init__(self, station):
        self.station = station
        self.coils = [0] * 65536
        self.inputs = [0] * 65536
        self.holding = [0] * 65536
        self.input_registers = [0] * 65536
        self.input_registers[1000] = station

    def answer(self, frame):
        """Returns the reply to one request frame, or None when it gets no answer."""
        if len(frame) < 4 or crc16(frame[:-2]) != struct.unpack("<H", frame[-2:])[0]:
            return None
        station, function, body = frame[0], frame[1], frame[2:-2]
        if station not in (self.station, 254):
            return None
        try:
            data = self.handle(function, body)
        except (IndexError, struct.error):
            data = None
            function, error = function | 0x80, 2
        except KeyError:
            data = None
            function, error = function | 0x80, 1
        payload = bytes([station, function]) + (data if data is not None else bytes([error]))
        return with_crc(payload)

    def handle(self, function, body):
        address, value = struct.unpack(">HH", body[:4]) if len(body) >= 4 else (0, 0)
        if function in (1, 2):
            table = self.coils if function == 1 else self.inputs
            bits = self.span(table, address, value)
            packed = bytearray((value + 7) // 8)
            for i, bit in enumerate(bits):
                packed[i // 8] |= bit << (i % 8)
            return bytes([len(packed)]) + bytes(packed)
        if function in (3, 4):
            table = self.holding if function == 3 else self.input_registers
            words = self.span(table, address, value)
            return bytes([len(words) * 2]) + struct.pack(">%dH" % len(words), *words)
        if function == 5:
            self.span(self.coils, address, 1)
            self.coils[address] = 1 if value == 0xFF00 else 0
            return body[:4]
        if function == 6:
            self.span(self.holding, address, 1)
            self.holding[address] = value
            return body[:4]
        if function == 15:
            self.span(self.coils, address, value)
            for i in range(value):
                self.coils[address + i] = (body[5 + i // 8] >> (i % 8)) & 1
            return body[:4]
        if function == 16:
            self.span(self.holding, address, value)
            self.holding[address:address + value] = struct.unpack(">%dH" % value, body[5:5 + value * 2])
            return body[:4]
        raise KeyError(function)

    @staticmethod
    def span(table, address, count):
        if count < 1 or address + count > len(table):
            raise IndexError(address)
        return table[address:address + count]


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("link", help="path at which the terminal is linked, e.g. /tmp/ttyIO")
    parser.add_argument("--station", type=int, default=1)
    parser.add_argument("--di", default="", help="discrete inputs from 0, e.g. 1,0,1,1")
    parser.add_argument("--ai", default="", help="input registers from 0, e.g. 235,100")
    parser.add_argument("--hr", action="append", default=[], help="holding registers, ADDR=V1,V2,...")
    args = parser.parse_args()

    device = Device(args.station)
    for i, value in enumerate(numbers(args.di)):
        device.inputs[i] = 1 if value else 0
    for i, value in enumerate(numbers(args.ai)):
        device.input_registers[i] = value
    for item in args.hr:
        address, values = item.split("=", 1)
        for i, value in enumerate(numbers(values)):
            device.holding[int(address, 0) + i] = value

    master, slave = pty.openpty()
    tty.setraw(slave)
    if os.path.lexists(args.link):
        os.remove(args.link)
    os.symlink(os.ttyname(slave), args.link)
    # The slave end stays open here too, so the terminal lives on while the program closes
    # and reopens the port.
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    print("READY", args.link, flush=True)
    try:
        while True:
            select.select([master], [], [])
            frame = os.read(master, 512)
            # A frame ends when the line stays quiet for a few character times.
            while select.select([master], [], [], 0.02)[0]:
                frame += os.read(master, 512)
            print("REQ", frame.hex(" ").upper(), flush=True)
            reply = device.answer(frame)
            if reply is not None:
                os.write(master, reply)
                print("RSP", reply.hex(" ").upper(), flush=True)
    except KeyboardInterrupt:
        pass
    finally:
        os.remove(args.link)


if __name__ == "__main__":
    sys.exit(main())
