// A stand-in for the IDE that starts debugger.exe and drives it over XDWP; the real IDE is not part
// of this project. It reads one command a line from standard input and prints each reply and event.
//
// USAGE: java stubs/ide/Ide.java <debugger.exe> <program> [args...]
import java.io.*;
import java.net.*;
import java.util.*;
import java.util.concurrent.*;

public class Ide {
	// A command's place in this list is its command code.
	static final List<String> COMMANDS = List.of("resume", "suspend", "break", "threads", "trace", "position",
		"over", "into", "out", "locals", "fields", "cursor", "array");
	static final List<Integer> AWAIT_EVENT = List.of(0, 1, 6, 7, 8, 11);
	static final String[] ERRORS = { "INTERNAL_ERROR", "NO_DATA_AVAILABLE" };
	static final String[] STOPS = { "step", "breakpoint", "suspend" };
	static final String USAGE = "commands: resume | suspend | break FILE:LINE [FILE:LINE ...] | cursor FILE:LINE | threads"
		+ " | trace THREAD | position FRAME | locals FRAME | fields ID | array ID DIMS FROM COUNT (DIMS such as 2,3)"
		+ " | over THREAD | into THREAD | out THREAD";

	static DataInputStream in;
	static DataOutputStream out;
	static Process debugger;
	static final Map<Integer, Integer> pending = new ConcurrentHashMap<>();
	// The reader thread hands on the ID of each reply, and -1 for each event.
	static final BlockingQueue<Integer> arrivals = new LinkedBlockingQueue<>();

	public static void main(String[] args) throws Exception {
		ServerSocket server = new ServerSocket(0, 1, InetAddress.getByName("127.0.0.1"));
		List<String> command = new ArrayList<>(List.of("mono", args[0], "connect", "127.0.0.1",
			String.valueOf(server.getLocalPort())));
		command.addAll(Arrays.asList(args).subList(1, args.length));
		debugger = new ProcessBuilder(command).redirectOutput(ProcessBuilder.Redirect.INHERIT)
			.redirectError(ProcessBuilder.Redirect.INHERIT).start();
		Socket socket = server.accept();
		socket.setTcpNoDelay(true);
		in = new DataInputStream(new BufferedInputStream(socket.getInputStream()));
		out = new DataOutputStream(new BufferedOutputStream(socket.getOutputStream()));
		byte[] handshake = new byte[14];
		in.readFully(handshake);
		out.write("XDWP-Handshake".getBytes("US-ASCII"));
		out.flush();
		Thread reader = new Thread(Ide::read);
		reader.start();

		BufferedReader input = new BufferedReader(new InputStreamReader(System.in));
		int id = 0;
		for (String line; (line = input.readLine()) != null; ) {
			String[] words = line.trim().split("\\s+");
			if (words[0].isEmpty())
				continue;
			int code = COMMANDS.indexOf(words[0]);
			ByteArrayOutputStream bytes = new ByteArrayOutputStream();
			DataOutputStream data = new DataOutputStream(bytes);
			data.writeInt(code);
			try {
				switch (code) {
				case -1:
					throw new IllegalArgumentException();
				case 2:
					data.writeInt(words.length - 1);
					for (int i = 1; i < words.length; i++)
						writePosition(data, words[i]);
					break;
				case 11:
					writePosition(data, words[1]);
					break;
				case 4: case 5: case 6: case 7: case 8: case 9:
					data.writeInt(Integer.parseInt(words[1]));
					break;
				case 10:
					data.writeLong(Long.parseLong(words[1]));
					break;
				case 12:
					data.writeLong(Long.parseLong(words[1]));
					String[] dims = words[2].split(",");
					data.writeInt(dims.length);
					for (String dim : dims)
						data.writeInt(Integer.parseInt(dim));
					data.writeInt(Integer.parseInt(words[3]));
					data.writeInt(Integer.parseInt(words[4]));
					break;
				}
			} catch (RuntimeException e) {
				System.out.println(USAGE);
				continue;
			}
			pending.put(++id, code);
			out.writeInt(bytes.size());
			out.writeInt(id);
			out.writeByte(0);
			bytes.writeTo(out);
			out.flush();
			// Waits for the reply, or for the next event after a command that makes the program
			// run; setting breakpoints has neither.
			int awaited = AWAIT_EVENT.contains(code) ? -1 : id;
			if (code != 2)
				while (arrivals.take() != awaited) { }
		}
		reader.join();
	}

	static void writePosition(DataOutputStream data, String position) throws IOException {
		int colon = position.lastIndexOf(':');
		data.writeUTF(position.substring(0, colon));
		data.writeInt(Integer.parseInt(position.substring(colon + 1)));
	}

	// Prints every packet from debugger.exe; when debugger.exe ends, so does this program.
	static void read() {
		try {
			while (true) {
				int length = in.readInt();
				int id = in.readInt();
				int type = in.readByte();
				byte[] bytes = new byte[length];
				in.readFully(bytes);
				DataInputStream data = new DataInputStream(new ByteArrayInputStream(bytes));
				if (type == 2 || type == 4)
					System.out.println((type == 4 ? "error event: " : "error: ") + ERRORS[data.readInt()]);
				else if (type == 3) {
					int kind = data.readInt();
					System.out.println(kind == 2 ? "suspended"
						: STOPS[kind] + " stop: thread " + data.readInt() + " \"" + data.readUTF() + "\"");
				} else
					printReply(pending.remove(id), data);
				arrivals.put(type >= 3 ? -1 : id);
			}
		} catch (Exception e) {
			try {
				System.out.println("debugger.exe ended with code " + debugger.waitFor());
			} catch (InterruptedException stopped) { }
			System.exit(0);
		}
	}

	static void printReply(int code, DataInputStream data) throws IOException {
		switch (code) {
		case 3:
			for (int n = data.readInt(); n > 0; n--)
				System.out.println("thread " + data.readInt() + " \"" + data.readUTF() + "\"");
			break;
		case 4:
			for (int n = data.readInt(); n > 0; n--)
				System.out.println("frame " + data.readInt() + " " + data.readUTF() + "." + data.readUTF());
			break;
		case 5:
			System.out.println(data.readUTF() + ":" + data.readInt() + ":" + data.readInt());
			break;
		case 9:
			for (int n = data.readInt(); n > 0; n--)
				System.out.println(data.readUTF() + " = " + value(data));
			break;
		case 10:
			for (int n = data.readInt(); n > 0; n--) {
				String name = data.readUTF();
				String declaringClass = data.readUTF();
				String inherited = data.readBoolean() ? " (inherited)" : "";
				System.out.println(declaringClass + "." + name + inherited + " = " + value(data));
			}
			break;
		case 12:
			while (data.available() > 0)
				System.out.println(value(data));
			break;
		}
	}

	// Tag 0: plain text; 1: an object's ID and text; 2: an array's ID, text and dimension lengths.
	static String value(DataInputStream data) throws IOException {
		int tag = data.readByte();
		if (tag == 0)
			return data.readUTF();
		String text = "#" + data.readLong() + " " + data.readUTF();
		if (tag == 2) {
			StringJoiner dims = new StringJoiner(",", " [", "]");
			for (int n = data.readInt(); n > 0; n--)
				dims.add(String.valueOf(data.readInt()));
			text += dims;
		}
		return text;
	}
}
