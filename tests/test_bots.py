"""One test a job of ../shared/JOBS.md: each bot hosted by its README start command, talked to through the channel stand-in."""
import shutil
import subprocess
import sys
import time
from datetime import datetime, timezone
from pathlib import Path

import pytest

ROOT = Path(__file__).resolve().parents[1]
sys.path.insert(0, str(ROOT / "stubs"))
from channel import Channel  # noqa: E402

STANDALONE, MOVIE, STANDALONE_API = (f"http://localhost:{port}/api/messages" for port in (3978, 3979, 3980))


def start(log, *args, url):
    process, channel = subprocess.Popen([str(ROOT / "start"), *args], stdout=log, stderr=subprocess.STDOUT), Channel(url)
    for _ in range(120):
        try:
            if channel.send("ping")[0] == 200:
                return process
        except OSError:
            time.sleep(1)
    raise RuntimeError(f"{args[0]} did not start on {url}")


@pytest.fixture(scope="session", autouse=True)
def bots(tmp_path_factory):
    """Both bots, and a copy of StandaloneBot's folder with StandaloneAPI=true, with their stand-ins."""
    tmp = tmp_path_factory.mktemp("bots")
    copy = tmp / "StandaloneBot"
    shutil.copytree(ROOT / "src/AspnetRest/DRARIRAChatbot/StandaloneBot", copy, ignore=shutil.ignore_patterns("obj"))
    config = copy / "Web.config"
    config.write_text(config.read_text().replace('"StandaloneAPI" value="false"', '"StandaloneAPI" value="true"'))
    with open(tmp / "hosts.log", "w") as log:
        processes = [start(log, "StandaloneBot", url=STANDALONE), start(log, "Movie_Ticket_Booking", url=MOVIE)]
        processes.append(start(log, "StandaloneBot", str(copy), "3980", url=STANDALONE_API))
        yield
        for process in processes:
            process.terminate()
            process.wait()


def texts(url, *messages):
    """The texts the bot posts back to each message of one conversation with the user Ann."""
    channel = Channel(url, "Ann")
    return [[reply.get("text") for reply in channel.say(message)[1] if reply["type"] == "message"] for message in messages]


def pm():
    return datetime.now(timezone.utc).hour >= 12


def test_s1_greets_a_new_conversation():
    assert [reply["text"] for reply in Channel(STANDALONE).join()[1]] == ["Hello user how are you?"]


def test_s2_types_before_the_answer():
    assert [reply["type"] for reply in Channel(STANDALONE).say("hello")[1]] == ["typing", "message"]


def test_s3_does_not_understand():
    assert texts(STANDALONE, "blah blah") == [["Sorry Ann, I did not understand you."]]


def test_s4_welcome():
    assert texts(STANDALONE, "hello") == [["Good Evening, Ann.. :)" if pm() else "Good morning, Ann.. :)"]]


def test_s5_farewell():
    assert texts(STANDALONE, "bye") == [["b'bye Ann, Take care.." if pm() else "Good bye, Ann.. Have a nice day.. :)"]]


def test_s6_planning_status_of_a_delivery_unit():
    assert texts(STANDALONE, "planning status of DU100", "planning status of DU999") == [
        ['The planning status of the Master Item DU100 is "Planned"'], ['The planning status of the Master Item DU999 is ""']]


def test_s7_production_orders_of_a_master_item():
    assert texts(STANDALONE, "production orders of DU100") == [["The production orders for master item DU100 are", "PO1001", "PO1002"]]


def test_s8_dispatch_of_a_production_order():
    assert texts(STANDALONE, "is PO1001 dispatched", "is PO1002 dispatched") == [
        ["The production order  PO1001 is Dispatched"], ["The production order  PO1002 is Not Dispatched"]]


def test_s9_stations_with_an_external_producer():
    assert texts(STANDALONE, "stations with external producer") == [["The stations are", "Station A"]]


def test_s10_planning_status_through_the_drarira_api():
    assert texts(STANDALONE_API, "planning status of DU200") == [['The planning status of the Master Item DU200 is "Released"']]


@pytest.mark.parametrize("url", [STANDALONE, MOVIE], ids=["s11", "m6"])
def test_other_activity_types_get_200_and_no_reply(url):
    assert Channel(url).send("ping") == (200, [])


def test_m1_welcomes_each_added_member_but_the_bot():
    channel = Channel(MOVIE, "Ann")
    assert [reply["text"] for reply in channel.send("conversationUpdate", membersAdded=[channel.user, {"id": "u2", "name": "Bob"}, channel.bot])[1]] == [
        "Welcome Ann", "Welcome Bob"]


def test_m2_does_not_understand():
    assert texts(MOVIE, "blah blah") == [["I'm sorry, I don't understand! Sometimes I have an easier time with a few simple keywords."]]


def test_m3_greets_by_the_hour():
    hour = datetime.now().hour
    expected = ["Hello, Goodmorning. Have a Greate Day."] if hour < 11 else ["Hello, Good evening. You are looking active today."] if 13 < hour < 18 else []
    assert texts(MOVIE, "hello") == [expected]


def test_m4_about_me_with_an_image():
    [reply] = Channel(MOVIE).say("who are you")[1]
    assert reply["text"] == "I am a ChatBot 1.0. I can help you to book movie tickets"
    assert [(a["contentType"], a["contentUrl"].endswith(".png")) for a in reply["attachments"]] == [("image/png", True)]


def test_m5_books_a_movie_after_yes_and_not_after_no():
    channel = Channel(MOVIE)
    assert [reply["text"] for reply in channel.say("book a movie")[1]] == ["Do you want to book movie?"]
    [carousel] = channel.say("Yes")[1]
    assert carousel["attachmentLayout"] == "carousel"
    assert [(a["contentType"], a["content"]["title"]) for a in carousel["attachments"]] == [
        ("application/vnd.microsoft.card.hero", "Zalmerix Consulting Services Pvt Ltd.,")] * 3
    assert texts(MOVIE, "book a movie", "n") == [["Do you want to book movie?"], ["Ok"]]


def test_search_without_entity():
    """S6 answers with an empty item; S7 stays silent."""
    assert texts(STANDALONE, "planning status", "production orders") == [["The planning status of the Master Item  is "], []]


def test_booking_prompt_asks_again_when_neither_yes_nor_no():
    assert texts(MOVIE, "book a movie", "maybe", "no") == [["Do you want to book movie?"], ["Do you want to book movie?"], ["Ok"]]
